// Stand-in for the AR_SCAN and Video_List_View scenes.
using UnityEngine;

namespace StickmenPlayer {

    public static partial class Scenes {
        static void ARScan() {
        }

        static void VideoList() {
        }
    }
}
