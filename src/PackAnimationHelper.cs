/*
 * Puts a pack sprite's texture on a mesh and destroys its own GameObject when EndAnimation is
 * called.
 */
using UnityEngine;

public class PackAnimationHelper : MonoBehaviour
{
    public MeshRenderer packImageMeshRenderer; 

    public void SetView(Sprite packSprite)
    {
        // A null sprite leaves the material's current texture in place.
        if (packSprite != null)
        {
            packImageMeshRenderer.material.mainTexture = packSprite.texture;
        }
    }
    
    public void EndAnimation()
    {
        Destroy(gameObject);
    }
}
