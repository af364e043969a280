// Stand-in for the QA_Game and Entrance scenes.
using UnityEngine;

namespace StickmenPlayer {

    public static partial class Scenes {
        static void QAGame() {
        }

        static void Entrance() {
        }
    }
}
