// Stand-in for frame8's RemoteImageBehaviour: downloads an image with the engine's UnityWebRequestTexture into the RawImage beside it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace frame8.ScrollRectItemsAdapter.MultiplePrefabsExample
{
    [RequireComponent(typeof(RawImage))]
    public class RemoteImageBehaviour : MonoBehaviour
    {
        /// <summary>The images downloaded so far, by URL.</summary>
        static readonly Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();

        UnityWebRequest current;
        Action currentOnCanceled;

        /// <summary>
        /// Shows the image at the URL: from the cache at once if allowed and present (fromCache true),
        /// else once downloaded. onCompleted(fromCache, success) is called either way. A new Load cancels
        /// the one in progress, which then gets its onCanceled instead.
        /// </summary>
        public void Load(string imageURL, bool loadCachedIfAvailable = true, Action<bool, bool> onCompleted = null, Action onCanceled = null)
        {
            CancelCurrent();
            if (loadCachedIfAvailable && imageURL != null && cache.TryGetValue(imageURL, out Texture2D cached))
            {
                Show(cached);
                onCompleted?.Invoke(true, true);
                return;
            }

            UnityWebRequest request = UnityWebRequestTexture.GetTexture(imageURL);
            current = request;
            currentOnCanceled = onCanceled;
            request.SendWebRequest().completed += _ =>
            {
                if (current != request) return;
                current = null;
                currentOnCanceled = null;
                if (this == null) return;
                bool success = request.result == UnityWebRequest.Result.Success;
                if (success)
                {
                    Texture2D texture = DownloadHandlerTexture.GetContent(request);
                    cache[imageURL] = texture;
                    Show(texture);
                }
                onCompleted?.Invoke(false, success);
            };
        }

        void CancelCurrent()
        {
            if (current == null) return;
            UnityWebRequest request = current;
            Action onCanceled = currentOnCanceled;
            current = null;
            currentOnCanceled = null;
            request.Abort();
            onCanceled?.Invoke();
        }

        void Show(Texture2D texture)
        {
            RawImage image = GetComponent<RawImage>();
            if (image != null) image.texture = texture;
        }
    }
}
