/*
 * Reports when accumulated time passes an interval and keeps the remainder. E.g. with interval 1,
 * two steps of 0.6 give false, then true with 0.2 carried over.
 */
using UnityEngine;

namespace Zensator
{
    public class TimerHelper
    {
        float _time;
        float _interval;

        public TimerHelper(float interval)
        {
            _interval = interval;

        }
        
        public bool Update(float dt)
        {
            _time += dt;
            if (_time > _interval)
            {
                _time = _time % _interval;
                return true;
            }

            return false;
        }

    }

}
