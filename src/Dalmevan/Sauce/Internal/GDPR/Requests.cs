/*
 * Sends HTTP requests as coroutines on whichever Requests component last ran Awake. Get does
 * nothing until such a component exists. doRequest builds a GET, or a form POST when data is
 * given, then adds headers and sends. It calls exactly one of the two callbacks before disposing
 * the request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Dalmevan.Sauce.Internal.GDPR
{
    public class Requests : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so if several components exist, the last one to awake hosts all
        /// coroutines.
        /// </summary>
        static Requests _instance;

        void Awake()
        {
            _instance = this;
        }

        public static void Get(string url, Dictionary<string, string> headers, Action<UnityWebRequest> onSuccess, Action<UnityWebRequest> onError)
        {
            if (_instance != null)
                _instance.StartCoroutine(doRequest(url, null, headers,onSuccess,onError));
        }

        static IEnumerator doRequest(string url, Dictionary<string, string> data, Dictionary<string, string> headers, Action<UnityWebRequest> onSuccess, Action<UnityWebRequest> onError)
        {
            UnityWebRequest request;
            // Get always passes null data, so requests made through Get are plain GETs.
            if(data != null)
            {
                WWWForm form = new WWWForm();
                foreach (KeyValuePair<string, string> entry in data)
                    form.AddField(entry.Key, entry.Value);
                request = UnityWebRequest.Post(url, form);
            }
            else
            {
                request = UnityWebRequest.Get(url);
            }


            if (headers != null)
            {
                foreach (KeyValuePair<string, string> entry in headers)
                    request.SetRequestHeader(entry.Key, entry.Value);
            }

            request.chunkedTransfer = false;
            yield return request.SendWebRequest();
            // A request succeeds only with no transport error and a status of 200 or 204; anything
            // else, such as a 301 or a 404, reaches onError.
            if (String.IsNullOrEmpty(request.error))
            {
                if (request.responseCode == 200 || request.responseCode == 204)
                {
                    if (onSuccess != null)
                        onSuccess(request);
                    // The request is disposed right after the callback returns, so callbacks must
                    // read the response before returning rather than keep the request.
                    request.Dispose();
                    yield break;
                }
            }

            if (onError != null)
                onError(request);
            request.Dispose();
        }
    }
}
