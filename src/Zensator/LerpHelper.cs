/*
 * Moves Value from a start toward a target. Progress is the clamped sum of dt, so a total dt of 1
 * reaches the target; e.g. from 0 to 10, two calls with 0.25 give 5.
 */
using UnityEngine;

namespace Zensator{

public class LerpHelper
{
    public float Value { get; private set; }
    public float _target;
    float _time;
    float _prevValue;

    public void SetTarget(float startValue, float target)
    {
        _prevValue = startValue;
        _target = target;
        _time = 0;
    }

    public float Lerp(float dt)
    {
        _time = Mathf.Clamp01(_time + dt);
        Value = Mathf.Lerp(_prevValue, _target, _time);
        return Value;
    }
}

}
