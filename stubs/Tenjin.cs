// Stand-in for the Tenjin analytics SDK (a plain stand-in): each call is logged and recorded in
// Tenjin.sent so a test can read what was sent; nothing leaves the machine.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Tenjin
{
    private static Tenjin _instance;

    /// <summary>Every call made, as one line each: "SendEvent name", "Transaction ...", "Connect", "OptIn", "OptOut".</summary>
    public static readonly List<string> sent = new List<string>();

    public string apiKey { get; private set; }

    public static Tenjin getInstance(string apiKey)
    {
        if (_instance == null || _instance.apiKey != apiKey)
            _instance = new Tenjin { apiKey = apiKey };
        return _instance;
    }

    public void SendEvent(string eventName)
    {
        Record("SendEvent " + eventName);
    }

    public void Transaction(string productId, string currencyCode, int quantity, float unitPrice, string transactionId, string receipt, string signature)
    {
        Record(string.Join(" ", "Transaction", productId, currencyCode, quantity.ToString(CultureInfo.InvariantCulture),
            unitPrice.ToString(CultureInfo.InvariantCulture), transactionId ?? "null", receipt, signature));
    }

    public void Connect()
    {
        Record("Connect");
    }

    public void OptIn()
    {
        Record("OptIn");
    }

    public void OptOut()
    {
        Record("OptOut");
    }

    public static void Reset()
    {
        sent.Clear();
    }

    private static void Record(string call)
    {
        Debug.Log("[Tenjin] " + call);
        sent.Add(call);
    }
}
