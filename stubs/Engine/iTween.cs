// Stand-in for the iTween tweening plug-in: each tween is a component on its target that moves a
// value, position, scale or rotation over scaled time (after its delay) with its ease, sends its
// "onupdate" message every frame and its "oncomplete" message at the end value.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInOutQuad, linear, easeOutElastic }
    public enum LoopType { none, loop, pingPong }

    /// <summary>The arguments of every running tween.</summary>
    public static List<Hashtable> tweens = new List<Hashtable>();

    Hashtable args;
    string kind;
    float elapsed, duration, delay;
    bool begun, finished;
    Vector3 from3, to3;
    float fromF, toF;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        // An odd trailing argument is dropped here. iTween's Hash instead logs an error and
        // returns null for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, "value", args);
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, "move", args);
    public static void MoveBy(GameObject target, Hashtable args) => Launch(target, "moveby", args);
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, "scale", args);
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, "rotate", args);
    public static void RotateBy(GameObject target, Hashtable args) => Launch(target, "rotateby", args);
    public static void ShakePosition(GameObject target, Hashtable args) => Launch(target, "shake", args);

    public static void Stop(GameObject target)
    {
        if (!target) return;
        foreach (var t in target.GetComponentsInChildren<iTween>(true)) if (t.gameObject == target) t.End();
    }

    static void Launch(GameObject target, string kind, Hashtable args)
    {
        var t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        t.duration = Number(args, "time", 1);
        t.delay = Number(args, "delay", 0);
        tweens.Add(args);
    }

    static float Shortest(float from, float to) => ((to - from) % 360 + 540) % 360 - 180;

    static float Number(Hashtable h, string key, float fallback) => h.ContainsKey(key) ? Convert.ToSingle(h[key]) : fallback;

    void Update()
    {
        if (finished) return;
        float dt = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"] ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0) { delay -= dt; return; }
        if (!begun) Begin();
        elapsed += dt;
        float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
        Apply(Ease(t), t);
        if (t < 1) return;
        Send("oncomplete", args.ContainsKey("oncompleteparams") ? args["oncompleteparams"] : null);
        // Any looptype except none restarts here, and Begin takes the current value as the new
        // start. So a move, scale or rotate pass begins where the last one ended, and pingPong
        // never runs backward. iTween returns to the start values on loop and runs pingPong
        // forward and then back.
        if (args.ContainsKey("looptype") && args["looptype"].ToString() != "none") { elapsed = 0; begun = false; }
        else End();
    }

    void End()
    {
        finished = true;
        tweens.Remove(args);
        Destroy(this);
    }

    Vector3 Current => kind == "scale" ? transform.localScale : kind.StartsWith("rotate") ? (Local ? transform.localEulerAngles : transform.eulerAngles) : Local ? transform.localPosition : transform.position;
    bool Local => args.ContainsKey("islocal") && (bool)args["islocal"];

    void Begin()
    {
        begun = true;
        if (kind == "value") { fromF = Number(args, "from", 0); toF = Number(args, "to", 1); return; }
        from3 = Current;
        var key = kind == "scale" ? "scale" : kind == "rotate" ? "rotation" : kind == "move" ? "position" : "amount";
        var v = args.ContainsKey(key) ? args[key] is Transform tr ? (kind == "scale" ? tr.localScale : kind == "rotate" ? tr.eulerAngles : tr.position) : (Vector3)args[key] : Vector3.zero;
        bool relative = kind == "moveby" || kind == "rotateby" || kind == "shake";
        var baseV = relative ? Vector3.zero : args.ContainsKey(key) ? v : from3;
        var target = new Vector3(args.ContainsKey("x") ? Number(args, "x", 0) : baseV.x, args.ContainsKey("y") ? Number(args, "y", 0) : baseV.y, args.ContainsKey("z") ? Number(args, "z", 0) : baseV.z);
        if (relative && args.ContainsKey(key)) target = v;
        to3 = kind == "moveby" ? from3 + target : kind == "rotateby" ? from3 + target * 360 : target;
        // RotateTo turns each angle the shortest way round.
        if (kind == "rotate") to3 = from3 + new Vector3(Shortest(from3.x, to3.x), Shortest(from3.y, to3.y), Shortest(from3.z, to3.z));
    }

    void Apply(float e, float t)
    {
        if (kind == "value") { Send("onupdate", fromF + (toF - fromF) * e); return; }
        Vector3 v = kind == "shake"
            ? from3 + (t < 1 ? Vector3.Scale(to3, new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))) * (1 - t) : Vector3.zero)
            : from3 + (to3 - from3) * e;
        if (kind == "scale") transform.localScale = v;
        else if (kind.StartsWith("rotate")) { if (Local) transform.localEulerAngles = v; else transform.eulerAngles = v; }
        else if (Local) transform.localPosition = v;
        else transform.position = v;
        Send("onupdate", null);
    }

    void Send(string key, object value)
    {
        if (!args.ContainsKey(key)) return;
        var target = args[key + "target"] as GameObject ?? gameObject;
        // This SendMessage uses the default RequireReceiver, so a method with no receiver logs an
        // error. iTween sends with DontRequireReceiver.
        if (args[key] is string method) target.SendMessage(method, value);
    }

    float Ease(float t)
    {
        switch (args.ContainsKey("easetype") ? args["easetype"].ToString() : "easeOutExpo")
        {
            case "linear": return t;
            case "easeInOutQuad": return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
            case "easeOutElastic": return t >= 1 ? 1 : Mathf.Pow(2, -10 * t) * Mathf.Sin((t - 0.075f) * (2 * Mathf.PI) / 0.3f) + 1;
            default: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
        }
    }
}
