/*
 * Names the playback modes a tween can use, including looping and ping-pong.
 */
using UnityEngine;


namespace UAnimation
{
    public enum TweenMode
    {
        Once,
        Loop,
        PingPong,
        Clamp,
        Infinity,
    }
}
