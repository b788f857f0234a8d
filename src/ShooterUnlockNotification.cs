/*
 * Shows a notification for an unlocked shooter. LoadShooterNotification looks up the display name,
 * activates the object and loads the sprite stored under ShooterID plus "_thumbnail" through
 * Addressables. The animator stays off until that load ends. DisableNotification hides the object
 * and releases the load handle, and OnDisable clears the image first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class ShooterUnlockNotification : MonoBehaviour
{
    public Image ShooterThumbnail;
    public Text ShooterDisplayName;
    public Text ShooterDescription;
    public Animator ShooterUnlockNotificationAnimator;
    private string ShooterIDHolder;
    AsyncOperationHandle<Sprite> ThumbnailHandle;

    public void LoadShooterNotification(string ShooterID)
    {
        // Held off so the animation cannot start before the thumbnail load finishes.
        ShooterUnlockNotificationAnimator.enabled = false;

        // Takes the first entry with a matching ID. If none matches, the name text keeps its
        // previous value.
        for (int i = 0; i < Persist.ShooterMaterials.Count; i++)
        {
            if (Persist.ShooterMaterials[i].ID.Equals(ShooterID) == true)
            {
                ShooterDisplayName.text = Persist.ShooterMaterials[i].DisplayName;
                break;
            }
        }

        ShooterIDHolder = ShooterID;
        
        // The object must be active first, because a coroutine cannot start on an inactive object.
        gameObject.SetActive(true);
        StartCoroutine(ShooterThumbnailLoad());
    }

    IEnumerator ShooterThumbnailLoad()
    {
        ThumbnailHandle = Addressables.LoadAssetAsync<Sprite>(ShooterIDHolder + "_thumbnail");
        yield return ThumbnailHandle;

        // On failure the sprite is left as it was, and the animator still starts.
        if (ThumbnailHandle.Status == AsyncOperationStatus.Succeeded)
        {
            ShooterThumbnail.sprite = ThumbnailHandle.Result;
        }

        ShooterUnlockNotificationAnimator.enabled = true;

    }

    void TriggerExtensionSound()
    {
        if (Persist.Sound != null)
        {
            Persist.Sound.AudioPlayOneShot(13,.3f);
        }
            
    }

    void TriggerUnlockSound()
    {
        if (Persist.Sound != null)
        {
            Persist.Sound.AudioPlayOneShot(16);
        }
            
        
    }

    void DisableNotification()
    {
        gameObject.SetActive(false);
        // SetActive(false) runs OnDisable at once, which clears the Image's sprite before the
        // handle is released.
        Addressables.Release(ThumbnailHandle);
    }

    private void OnDisable()
    {
        ShooterThumbnail.sprite = null;
    }

}
