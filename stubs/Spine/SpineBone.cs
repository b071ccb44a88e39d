// Stand-in for the Spine skeleton renderer that plays a unit's animations on the client.
// The server draws nothing: it records the animation asked for, and a one-shot animation ends at once.
using System;

namespace ETModel
{
    public class SpineBone : Component
    {
        public string Animation { get; private set; }

        public bool Loop { get; private set; }

        public void Play(string animation, int timeScale, Action complete, bool loop)
        {
            this.Animation = animation;
            this.Loop = loop;
            if (!loop)
            {
                complete?.Invoke();
            }
        }
    }
}
