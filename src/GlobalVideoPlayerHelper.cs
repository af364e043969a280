/*
 * Plays a video in the handheld full-screen player, switching the screen to the requested
 * orientation for the movie and remembering to return to portrait later. RestoreOrientation is
 * meant to run once the app resumes after playback.
 */
using UnityEngine;

public static class GlobalVideoPlayerHelper
{
    public static bool UseUnityVideoPlayer = true;
    public static bool IsInUnityVideoPlaying;
    private static bool ResetOrientationWhenResume;
    
    public static void RequestPlayFullScreenVideo(string path, ScreenOrientation orientation)
    {
        if (orientation != ScreenOrientation.Portrait)
        {
            Screen.orientation = orientation;
            // Set only for non-portrait requests, so RestoreOrientation changes the screen only
            // after such a switch.
            ResetOrientationWhenResume = true;
        }

        path = GetRealLocalPath(path);

        Handheld.PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
    }

    public static string GetRealLocalPath(string localPath)
    {
        return localPath;
    }

    public static void RestoreOrientation()
    {
        if (ResetOrientationWhenResume)
        {
            Screen.orientation = ScreenOrientation.Portrait;
            ResetOrientationWhenResume = false;
        }
    }
}
