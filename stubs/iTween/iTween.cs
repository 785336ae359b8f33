// Stand-in for iTween (the tweening library): headless. Each tween is an iTween component on its target GameObject whose
// Update advances it by Time.deltaTime, applies the easing, and calls "onupdate" by method name on the target's scripts.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs each tween as its own iTween component added to the target and stepped by Update from the
/// first frame until the elapsed time reaches "time", then removes it unless it loops. Defaults are
/// 1 second and easeOutExpo, as in iTween. Unlike iTween, "delay", "oncomplete" and every callback
/// other than "onupdate" are ignored.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInOutCubic, easeInQuart, easeInOutSine, easeOutExpo, easeOutBack, linear }
    public enum LoopType { none, loop }

    string _kind, _name;
    Hashtable _args;
    object _from, _to;
    float _time, _elapsed;
    EaseType _ease;
    LoopType _loop;
    bool _local;

    /// <summary>
    /// Unlike iTween, which logs an error and returns null for an odd number of arguments, this
    /// stub silently drops a trailing unpaired argument.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    // "from"/"to": float, int, Vector2 or Vector3; "onupdate" gets the value each frame.
    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, "value", args["from"], args["to"]);

    // "x"/"y"/"z" (absent axes keep their value), in local space with "islocal".
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var t = Launch(target, args, "move", null, null);
        t._from = t.Position;
        t._to = Axes(args, t.Position);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        var from = target.transform.localScale;
        Launch(target, args, "scale", from, args["scale"] is Vector3 s ? s : Axes(args, from));
    }

    // Adds "x"/"y"/"z" degrees to the local rotation.
    public static void RotateAdd(GameObject target, Hashtable args)
    {
        var from = target.transform.localEulerAngles;
        Launch(target, args, "rotate", from, from + Axes(args, Vector3.zero));
    }

    // Jitters the position by up to "amount", fading out, then puts it back.
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        var t = Launch(target, args, "shake", null, args["amount"] is Vector3 a ? a : Axes(args, Vector3.zero));
        t._from = t.Position;
    }

    public static void Stop(GameObject target)
    {
        foreach (var t in target.GetComponents<iTween>()) t.Kill();
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (var t in target.GetComponents<iTween>()) if (t._name == name) t.Kill();
    }

    static iTween Launch(GameObject target, Hashtable args, string kind, object from, object to)
    {
        var t = target.AddComponent<iTween>();
        t._kind = kind; t._args = args; t._from = from; t._to = to;
        t._name = args["name"] as string;
        t._time = args["time"] != null ? Convert.ToSingle(args["time"]) : 1f;
        t._ease = args["easetype"] is EaseType e ? e : EaseType.easeOutExpo;
        t._loop = args["looptype"] is LoopType l ? l : LoopType.none;
        t._local = args["islocal"] is bool b && b;
        return t;
    }

    void Kill()
    {
        enabled = false;
        Destroy(this);
    }

    void Update()
    {
        _elapsed += Time.deltaTime;
        bool done = _time <= 0f || _elapsed >= _time;
        float e = done ? 1f : Ease(_ease, _elapsed / _time);
        switch (_kind)
        {
            case "value": Send(Lerp(_from, _to, e)); break;
            case "move": Position = (Vector3)Lerp(_from, _to, e); break;
            case "scale": transform.localScale = (Vector3)Lerp(_from, _to, e); break;
            case "rotate": transform.localEulerAngles = (Vector3)Lerp(_from, _to, e); break;
            case "shake":
                var a = (Vector3)_to * (done ? 0f : 1f - _elapsed / _time);
                Position = (Vector3)_from + new Vector3(UnityEngine.Random.Range(-a.x, a.x), UnityEngine.Random.Range(-a.y, a.y), UnityEngine.Random.Range(-a.z, a.z));
                break;
        }
        if (!done) return;
        if (_loop == LoopType.loop && _time > 0f) _elapsed -= _time;
        else Kill();
    }

    Vector3 Position
    {
        get => _local ? transform.localPosition : transform.position;
        set { if (_local) transform.localPosition = value; else transform.position = value; }
    }

    // Like SendMessage: every script on the target that has a one-argument method of that name gets the value.
    void Send(object value)
    {
        if (_args["onupdate"] is string method)
            foreach (var c in GetComponents<MonoBehaviour>()) Engine.Call(c, method, value);
    }

    static Vector3 Axes(Hashtable args, Vector3 v) => new Vector3(Axis(args, "x", v.x), Axis(args, "y", v.y), Axis(args, "z", v.z));
    static float Axis(Hashtable args, string key, float v) => args[key] != null ? Convert.ToSingle(args[key]) : v;
    static float L(float a, float b, float e) => a * (1f - e) + b * e;

    static object Lerp(object a, object b, float e)
    {
        switch (a)
        {
            case Vector3 u: var w = (Vector3)b; return new Vector3(L(u.x, w.x, e), L(u.y, w.y, e), L(u.z, w.z, e));
            case Vector2 u: var v = (Vector2)b; return new Vector2(L(u.x, v.x, e), L(u.y, v.y, e));
            case int i: return (int)Math.Round(L(i, Convert.ToSingle(b), e));
            default: return L(Convert.ToSingle(a), Convert.ToSingle(b), e);
        }
    }

    static float Ease(EaseType type, float p)
    {
        switch (type)
        {
            case EaseType.easeInQuad: return p * p;
            case EaseType.easeOutQuad: return p * (2f - p);
            case EaseType.easeInOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
            case EaseType.easeInOutCubic: return p < 0.5f ? 4f * p * p * p : 1f - 4f * (1f - p) * (1f - p) * (1f - p);
            case EaseType.easeInQuart: return p * p * p * p;
            case EaseType.easeInOutSine: return (1f - MathF.Cos(MathF.PI * p)) / 2f;
            case EaseType.easeOutExpo: return 1f - MathF.Pow(2f, -10f * p);
            case EaseType.easeOutBack: p -= 1f; return p * p * (2.70158f * p + 1.70158f) + 1f;
            default: return p;
        }
    }
}
