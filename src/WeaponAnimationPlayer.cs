/*
 * Plays clips from a legacy Animation component, keyed by the State enum. Each clip's playback
 * speed is rescaled so that one full play takes a caller-chosen number of seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponAnimationPlayer
{
    public enum State
    {
        Shoot,
    }

    private Dictionary<State, string> AnimStatesNames = new Dictionary<State, string>()
    {
        {State.Shoot, "Shoot"},
    };

    private Animation _anim;

    public WeaponAnimationPlayer(Animation obj)
    {
        _anim = obj;
    }

    public void Play(State state)
    {
        Play(state, 1.0f);
    }

    public void Play(State state, float interval)
    {
        if (_anim[AnimStatesNames[state]] != null)
        {
            // Speed is clip length divided by interval, so the clip ends after interval seconds; a
            // 0.5 s clip with interval 0.25 gets speed 2.
            _anim[AnimStatesNames[state]].speed = _anim[AnimStatesNames[state]].length / interval;
            _anim.Play(AnimStatesNames[state]);
        }
    }
}
