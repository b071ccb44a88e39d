/*
 * Declares a singleton audio component whose PlaySound takes a sound id, an optional battle id, a
 * loop flag and a transform.
 */
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public class AudioComponent : SingleComponent<AudioComponent>
    {
        public void PlaySound(int soundID, long battleId = 0, bool isLoop = false, Transform playTrans = null)
        {
        }
    }
}
