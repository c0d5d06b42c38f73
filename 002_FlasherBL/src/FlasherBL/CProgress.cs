/*
 * Tracks a progress percentage that rises by a fixed step, which is the span still to cover
 * divided by the expected number of steps. Resize and AddSteps recompute that step from the
 * current value, so progress never moves back. Step caps the value at 100, and Current truncates
 * it.
 */
using System;

namespace FlasherBL
{
    public class CProgress
    {
        private float _stepSize;
        private float _current;
        private float _end;

        public Int32 Current
        {
            get { return (Int32)_current; }
        }

        public CProgress(Int32 steps) : this(100, steps)
        {
        }

        public CProgress(Int32 percent, Int32 steps)
        {
            if ((percent > 100) || (percent == 0))
            {
                throw new ArgumentException("Invalid percent value for CProgress");
            }
            _stepSize = (float)percent / steps;
            _current = 0F;
            _end = percent;
        }

        public void Resize(Int32 percent, Int32 steps)
        {
            if (percent > _current)
            {
                // At 40, Resize(100, 3) makes each step add 20. A target at or below the current
                // value sets the step to 0 and freezes progress there.
                _stepSize = (float)(percent - _current) / steps;
                _end = percent;
            }
            else
            {
                _stepSize = 0F;
                _end = _current;
            }
        }

        public void AddSteps(Int32 percent, Int32 steps)
        {
            this.Resize(percent, (Int32)((_end - _current) / _stepSize) + steps);
        }

        public Int32 Step(Int32 n)
        {
            _current = Math.Min(100F, _current + (n * _stepSize));

            return Current;
        }

        public Int32 Step()
        {
            return Step(1);
        }
    }
}
