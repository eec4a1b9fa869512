using UnityEngine;

public static class RectTransformExtension
{
    //Gets the screen rect of the rect transform based on
    //http://forum.unity3d.com/threads/tutorial-converting-a-recttransform-rect-to-screen-space.269628/
    public static Rect GetScreenRect(this RectTransform rectTransform, Canvas canvas){

        //Get the Corners (0: bottom left, 1: top left, 2: top right, 3: bottom right)
        Vector3[] corners 		= new Vector3[4];
        Vector3[] screenCorner 	= new Vector3[2];
        rectTransform.GetWorldCorners(corners);
        // Convert to screen Position	
        // RenderMode ScreenSpaceOverlay  = 0,
        // RenderMode ScreenSpaceCamera   = 1,
        // RenderMode WorldSpace          = 2,
        // For 1 and 2 the canvas camera is used, for 0 no camera is needed
        if(canvas.renderMode == RenderMode.ScreenSpaceCamera || canvas.renderMode == RenderMode.WorldSpace){
            screenCorner[0] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[1]);
            screenCorner[1] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[3]);
        } else {
            // A null camera is what overlay canvases need, since their world corners are already
            // in screen pixels.
            screenCorner[0] = RectTransformUtility.WorldToScreenPoint(null, corners[1]);
            screenCorner[1] = RectTransformUtility.WorldToScreenPoint(null, corners[3]);
        }

        //Flip Y

        screenCorner[0].y = UnityEngine.Screen.height - screenCorner[0].y;
        // Unity screen points count y up from the bottom; subtracting from Screen.height makes y
        // count down from the top.
        screenCorner[1].y = UnityEngine.Screen.height - screenCorner[1].y;

        // Corner 1 (top-left) becomes the origin after the flip, and corner 3 minus corner 1 gives
        // a positive size. Example: Screen.height 1080, top-left y 900, bottom-right y 700 become
        // 180 and 380, so height is 200.
        return new UnityEngine.Rect(screenCorner[0], screenCorner[1]-screenCorner[0]);
    }


}
