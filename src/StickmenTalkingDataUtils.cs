
/*
 * Declares a nested enum of custom event kinds; zero marks the unknown kind.
 */
using UnityEngine;


public class StickmenTalkingDataUtils : MonoBehaviour {


    public enum CustomEvent
    {
        Unknwon = 0,
        EnterCPN,
        OpenQuest,
        Plant,
        AR_Scan
    }
}
