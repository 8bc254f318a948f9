/*
 * Discrete PID controller timed by HighResolutionCounter. Callers set SetPoint and MeasuredValue
 * and then call UpdatePID, which uses the time elapsed since the previous update or reset. The
 * integral part accumulates in _action and is clamped to the anti-windup bounds, and so is the
 * final output. The derivative acts on the change in the measured value, not on the error.
 */
using Torverex.Base.Utils;

namespace SympholightCore.Control
{
    sealed class PIDControl
    {
        private readonly double _AntiWindUpMax;
        private readonly double _AntiWindUpMin;
        private long timestamp_;
        private double _MeasuredValue;
        private double MeasuredValuePrev;
        private double _integral;
        private double _derivative;
        private double _proportional;
        private double _action;
        private double _SetPoint;

        public PIDControl(double _Proportional, double integral, double derivative, double antiWindUpMin, double antiWindUpMax)
        {
            this.GainDerivative = derivative;
            this.GainIntegral = integral;
            this.GainProportional = _Proportional;
            this._AntiWindUpMax = antiWindUpMax;
            this._AntiWindUpMin = antiWindUpMin;
            this.timestamp_ = 0L;
        }

        public double GainDerivative
        {
            get { return _derivative; }
            set { _derivative = value; }
        }

        public double GainIntegral
        {
            get { return _integral; }
            set { _integral = value; }
        }

        public double GainProportional
        {
            get {return _proportional; }
            set { _proportional = value; }
        }

        public double MeasuredValue
        {
            get { return _MeasuredValue; }
            set 
            {
                // Keeps the previous reading so that UpdatePID can work out how fast the
                // measurement is changing.
                MeasuredValuePrev = _MeasuredValue;
                _MeasuredValue = value;
            }
        }

        public double SetPoint
        {
            get { return _SetPoint; }
            set { _SetPoint = value; }
        }

        public void Off()
        {
            // Off clears the accumulated integral as well, while ResetPID only restarts the time
            // base.
            _action = 0.0;
            timestamp_ = HighResolutionCounter.Microseconds;
        }

        public void ResetPID()
        {
            timestamp_ = HighResolutionCounter.Microseconds;
        }

        public double UpdatePID()
        {
            double e = SetPoint - MeasuredValue;
            long t = HighResolutionCounter.Microseconds;
            double diff = 0.0;
            // While timestamp_ is still 0, as right after construction, only the proportional term
            // is returned. Example with gains P 2, I 0.5 and D 0: setpoint 10, measurement 7 and
            // 0.1 s since the last call give e 3 and P 6. The integral grows by 0.5 * 3 * 0.1 =
            // 0.15.
            if (timestamp_ > 0L)
            {
                double dDiff = (t - timestamp_) / 1000000.0;
                this._action = this._action + GainIntegral * e * dDiff;
                this._action = MathHelper.Clamp<double>(this._action, this._AntiWindUpMin, this._AntiWindUpMax); //antiWindUp
                double measureDiff = MeasuredValue - MeasuredValuePrev;
                diff = GainDerivative * (measureDiff / dDiff);
            }
            timestamp_ = t;
            double proportional = GainProportional * e;
            double act = proportional + _action - diff;
            act = MathHelper.Clamp<double>(act, this._AntiWindUpMin, this._AntiWindUpMax);
            return act;
        }
    }
}
