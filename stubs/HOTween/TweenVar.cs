// Stand-in for Holoville.HOTween.TweenVar (HOTween): a value eased from startVal to endVal over duration, driven by Update(elapsed).
namespace Holoville.HOTween
{
    public class TweenVar
    {
        public float startVal;
        public float endVal;
        public float duration;
        public float elapsed;
        public float value;
        public EaseType easeType;

        public TweenVar(float startVal, float endVal, float duration) : this(startVal, endVal, duration, EaseType.Linear) { }

        public TweenVar(float startVal, float endVal, float duration, EaseType easeType)
        {
            this.startVal = startVal;
            this.endVal = endVal;
            this.duration = duration;
            this.easeType = easeType;
            value = startVal;
        }

        // elapsed is the total time since the tween began (not a step); it is kept within [0, duration].
        public float Update(float elapsed)
        {
            if (elapsed < 0f) elapsed = 0f;
            if (elapsed > duration) elapsed = duration;
            this.elapsed = elapsed;
            if (duration <= 0f || elapsed >= duration)
            {
                value = endVal;
            }
            else
            {
                double t = elapsed / (double)duration;
                value = (float)(startVal + (endVal - startVal) * Easing.Evaluate(easeType, t));
            }
            return value;
        }
    }
}
