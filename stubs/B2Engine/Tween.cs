// Stand-in for B2Engine's Tween (a component on the target that eases a value over frames) and
// Timer (raises Elapsed every Interval seconds between Start and Stop): headless, on the engine's frames.
using System;
using UnityEngine;
using B2Engine.Variables;

namespace B2Engine
{
    public class Tween : MonoBehaviour
    {
        public delegate void ValueChangedHandler(ValueType value);
        public ValueChangedHandler onValueChanged;
        public float Delay { get; set; }
        public WrapMode Loop { get; set; }

        Easing _easing;
        ValueType _from, _to;
        float _duration, _time;

        public static Tween Create(GameObject target, Easing easing, float from, float to, float duration) => Make(target, easing, from, to, duration);
        public static Tween Create(GameObject target, Easing easing, Vector2 from, Vector2 to, float duration) => Make(target, easing, from, to, duration);

        static Tween Make(GameObject target, Easing easing, ValueType from, ValueType to, float duration)
        {
            var tween = target.AddComponent<Tween>();
            tween._easing = easing; tween._from = from; tween._to = to; tween._duration = duration;
            return tween;
        }

        void Update()
        {
            _time += Time.deltaTime;
            float t = _time - Delay;
            if (t < 0) return;
            bool loop = Loop == WrapMode.Loop || Loop == WrapMode.PingPong, done = _duration <= 0 || !loop && t >= _duration;
            float u = done ? 1 : t / _duration % 2;
            if (!done) u = Loop == WrapMode.PingPong ? (u > 1 ? 2 - u : u) : loop ? u % 1 : u;
            onValueChanged?.Invoke(Variable.Lerp(_from, _to, Math.Ease(_easing, u)));
            if (done) Destroy(this);
        }
    }

    public class Timer
    {
        public float Interval { get; set; }
        public float RemainingTime => Interval - _elapsed;
        public event EventHandler Elapsed;

        GameObject _owner;
        float _elapsed;
        bool _running;

        public static Timer Create(GameObject target)
        {
            var timer = new Timer { _owner = target };
            Engine.OnFrame += timer.Tick;
            return timer;
        }

        public void Start() { _elapsed = 0; _running = true; }
        public void Stop() => _running = false;

        void Tick()
        {
            if (_owner == null) { Engine.OnFrame -= Tick; return; }
            if (!_running) return;
            _elapsed += Time.deltaTime;
            while (_running && Interval > 0 && _elapsed >= Interval)
            {
                _elapsed -= Interval;
                Elapsed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
