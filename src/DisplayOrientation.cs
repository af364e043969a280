/*
 * Applies screen orientation rules in Unity from a component's flags. DisplayOrientation calls its
 * own DisplayOrientationProxy when enabled, either immediately or at the end of that frame, and
 * again when disabled. Every proxy forwards to one lazily created DisplayOrientImpl, which writes
 * Unity's global Screen orientation and autorotation settings. Because that state is global,
 * whichever component was enabled or disabled last decides the result.
 */
using UnityEngine;
using System.Collections;

using DeviceOrientation = UnityEngine.DeviceOrientation;
using ScreenOrientation = UnityEngine.ScreenOrientation;

/// <summary>
/// A proxy class to for adding display orientations on the fly.
/// </summary>
public class DisplayOrientationProxy
{
    public DisplayOrientationProxy()
    {

    }

    //- the orientation allowance:
    // * only landscape
    // * only portrait
    // * only landscape AND portrait
    public void setOrientation(bool landscape, bool portrait, bool portraitFreeze, bool onLeftAndPortrait)
    {
        DisplayOrientationProxy.DisplayOrientImpl.Instance.setDisplayOrientation(landscape, portrait, portraitFreeze, onLeftAndPortrait);
    }

    /// <summary>
    /// Allows all four rotations, starting from the pose the device currently reports.
    /// </summary>
    public void disableOrientation()
    {
        DisplayOrientationProxy.DisplayOrientImpl.Instance.resetDisplayOrientation();
    }

    //===================== Private Part ========================
    private class DisplayOrientImpl
    {
        protected static DisplayOrientImpl instance;
        protected DisplayOrientImpl()
        {

        }

        //- there only have instance exist in our prog
        public static DisplayOrientImpl Instance
        {
            get
            {
                // Created on first access and kept for the life of the program; the empty private
                // setter means assignments to Instance are ignored.
                if (instance == null)
                {
                    instance = new DisplayOrientImpl();
                }
                return instance;
            }
            private set {}
        }

        // =============== Public Methods Part =================
        public void setDisplayOrientation(bool landscape, bool portrait, bool portraitFreeze, bool onLeftAndPortrait)
        {
            // If both are allowed, every rotation is permitted, or every one but upside down when
            // onLeftAndPortrait is set. Otherwise portrait with portraitFreeze locks the screen to
            // Portrait, and any other case limits autorotation to one family. With neither flag
            // set, AutoRotation is switched on without changing the allowed directions.
            if (landscape && portrait)
            {
                if (onLeftAndPortrait)
                {
                    //- 可横可竖
                    this.setToLeftAndPortraitMode();
                }
                else
                {
                    this.resetDisplayOrientation();
                }

            }
            else if (portrait && portraitFreeze)
            {
                Screen.orientation = ScreenOrientation.Portrait;
            }
            else
            {
                // Forces a landscape orientation first when the screen is currently taller than
                // wide, e.g. 1080x1920, so the switch to AutoRotation starts from landscape.
                if (landscape && Screen.width < Screen.height)
                {
                    Screen.orientation = ScreenOrientation.Landscape;
                }

                Screen.orientation = ScreenOrientation.AutoRotation;
                if (landscape)
                {
                    Screen.autorotateToLandscapeLeft = true;
                    Screen.autorotateToLandscapeRight = true;
                    Screen.autorotateToPortrait = false;
                    Screen.autorotateToPortraitUpsideDown = false;
                }
                else if (portrait)
                {
                    // When the screen is wider than tall, e.g. 1920x1080, requests a fullscreen
                    // 1080x1920 resolution by swapping width and height.
                    if (Screen.height < Screen.width)
                    {
                        Screen.SetResolution(Screen.height, Screen.width, true);
                    }

                    Screen.autorotateToLandscapeLeft = false;
                    Screen.autorotateToLandscapeRight = false;
                    Screen.autorotateToPortrait = true;
                    Screen.autorotateToPortraitUpsideDown = true;
                }
            }
        }

        /// <summary>
        /// Resets the display orientation.
        /// </summary>
        public void resetDisplayOrientation()
        {
            // Face-up, face-down and unknown device poses fall to the default Portrait.
            switch (Input.deviceOrientation)
            {
                case DeviceOrientation.LandscapeRight:
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                    break;
                case DeviceOrientation.LandscapeLeft:
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                    break;
                case DeviceOrientation.PortraitUpsideDown:
                    Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                    break;
                default:
                    Screen.orientation = ScreenOrientation.Portrait;
                    break;
            }
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
            // AutoRotation is turned on only after all four directions are allowed, starting from
            // the concrete orientation chosen above.
            Screen.orientation = ScreenOrientation.AutoRotation;
        }

        protected void setToLeftAndPortraitMode()
        {
            // A device held upside down falls to Portrait here, consistent with
            // autorotateToPortraitUpsideDown being disabled below.
            switch (Input.deviceOrientation)
            {
                case DeviceOrientation.LandscapeRight:
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                    break;
                case DeviceOrientation.LandscapeLeft:
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                    break;

                default:
                    Screen.orientation = ScreenOrientation.Portrait;
                    break;
            }
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = false;

            Screen.orientation = ScreenOrientation.AutoRotation;
        }
    }
}

/// <summary>
/// Add this script to a camera to set his display orientation.
/// </summary>
[DisallowMultipleComponent]
public class DisplayOrientation : MonoBehaviour
{
    /// <summary>
    /// These first flags are passed in order as the arguments of setOrientation, read when the
    /// component is enabled or at the end of that frame.
    /// </summary>
    public bool landscape = true;
    public bool portrait = false;
    public bool portraitFreezeOnEnable = false;
    //- 可横可竖， 左边的和竖屏
    public bool leftLandAndPortraitFreeze = false;

    /// <summary>
    /// On disable, true locks the screen to Portrait; false allows all rotations through
    /// disableOrientation.
    /// </summary>
    public bool systemDefaultPortrait = true;

    //- wait for one frame to set the orientation
    public bool delayFrameToTriggerRotate = false;

    /// <summary>
    /// Each component has its own proxy, but all proxies drive the same shared implementation.
    /// </summary>
    private DisplayOrientationProxy oriProxy = new DisplayOrientationProxy();

    private void OnEnable()
    {
        // The coroutine is started by its method name, so renaming delayToSetOrientation stops the
        // delayed path from running.
        if(delayFrameToTriggerRotate)
            StartCoroutine("delayToSetOrientation");
        else
            oriProxy.setOrientation(this.landscape, this.portrait, this.portraitFreezeOnEnable, this.leftLandAndPortraitFreeze);

    }

    IEnumerator delayToSetOrientation()
    {
        // The flags are read after this wait, so changes made to them during the frame are the
        // ones applied.
        yield return new WaitForEndOfFrame();
        oriProxy.setOrientation(this.landscape, this.portrait, this.portraitFreezeOnEnable, this.leftLandAndPortraitFreeze);
    }

    private void OnDisable()
    {
        if (this.systemDefaultPortrait)
        {
            // These arguments take the portrait-and-freeze branch, which sets Screen.orientation
            // to Portrait.
            oriProxy.setOrientation(false, true, true, false);
        }
        else
        {
            oriProxy.disableOrientation();
        }
    }
}
