/*
 * Gives the turntable two public sound-effect entry points for other code to call.
 */
using UnityEngine;


public class LDTurnTableAudioPlayer : MonoBehaviour
{
    public void PlayDropTimeStoneSFX()
    {
    }

    public void PlayRotateTurnTableSFX()
    {
    }

}
