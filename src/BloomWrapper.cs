/*
 * Drives the bloom intensity of a post-processing profile by giving the profile's bloom model
 * default settings with a chosen intensity, then tweening that intensity with DOTween. Init sets
 * the low value with no animation. Bloom animates between minBloom and maxBloom in either
 * direction, and FlashBloom jumps to maxBloom and fades back to minBloom. The one stored tween is
 * killed before a new one starts, so a new call replaces any running animation.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.PostProcessing;

public class BloomWrapper : MonoBehaviour
{
    public PostProcessingProfile postProcessingProfile;
    
    private Tween bloomTween;
    
    public float minBloom = 0.01f;
    public float maxBloom = 10f;
    
    public void Init()
    {    
        var bloom = BloomModel.BloomSettings.defaultSettings;
        var bloomModel = this.postProcessingProfile.bloom;
        var postProcessingSettings = BloomModel.Settings.defaultSettings;

        bloom.intensity = minBloom;

        postProcessingSettings.bloom = bloom;
        bloomModel.settings = postProcessingSettings;
    }
    
    public void Bloom(bool state, float duration)
    {
        var bloom = BloomModel.BloomSettings.defaultSettings;
        var bloomModel = this.postProcessingProfile.bloom;
        var postProcessingSettings = BloomModel.Settings.defaultSettings;

        // When state is true the intensity starts at minBloom and tweens up to maxBloom; when
        // false it starts at maxBloom and tweens down.
        bloom.intensity = state ? minBloom : maxBloom;

        postProcessingSettings.bloom = bloom;
        bloomModel.settings = postProcessingSettings;
        
        if(bloomTween != null)
            bloomTween.Kill();
        
        // Each tween step writes the new intensity back through both settings objects to the
        // profile's bloom model.
        bloomTween = DOTween.To(() => bloom.intensity, x => {
            bloom.intensity = x;
            postProcessingSettings.bloom = bloom;
            bloomModel.settings = postProcessingSettings;
        }, state ? maxBloom: minBloom, duration);
    }

    public void FlashBloom(float duration)
    {
        var bloom = BloomModel.BloomSettings.defaultSettings;
        var bloomModel = this.postProcessingProfile.bloom;
        var postProcessingSettings = BloomModel.Settings.defaultSettings;

        bloom.intensity =  maxBloom;

        postProcessingSettings.bloom = bloom;
        bloomModel.settings = postProcessingSettings;
        
        if(bloomTween != null)
            bloomTween.Kill();
        
        bloomTween = DOTween.To(() => bloom.intensity, x => {
            bloom.intensity = x;
            postProcessingSettings.bloom = bloom;
            bloomModel.settings = postProcessingSettings;
        }, minBloom, duration);
    }
}
