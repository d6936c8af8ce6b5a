/*
 * Builds per-group game clocks on top of Unity's frame delta. TimeManager keeps TimeControllers in
 * a list indexed by TimeGroupEnum values. Each Update it clears their processed flags, then runs
 * Process, which folds local pause and scale, effect factors and the parent's result into
 * IsPaused, TimeScale, dt and total. A parent is processed on demand before its child, so list
 * order does not matter. WaitFor and Animate hand out pooled enumerators that advance by a
 * controller's dt and stand still while it is paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// POLEMICA: **N A O** MEXER COM O timeScale DO UNITY. Controlar manualmente o timeScale do jogo.
/// POLEMICA: **N A O** MEXER NA PROPRIEDADE estatica Time.timeScale (exceto em casos extremos ou quando houver motivo forte para isso). Controlar o timeScale NA MAO.
/// HIERARQUIA: Raiz o Timemanager (singleton base)
///             O TimeManager possui N TimeController. Cada TimeController controla o timeScale de um aspecto do jogo, 
///             onde alguns dos principais aspectos visuais estao definidos nas TimeGroup
///             Mais do que N TimeController podem existir, porem as TimeGroup definem um padrao que sao
///             utilizados de varias formas, tais como controle de logica que possuem multiplos timeScale em objetos com filhos
/// 
/// COMO APLICAR:
///             Qualquer TimeController pode estar subjudice umas das outra. Assim, os appTimeGroup podem estar subjudices de
///             GlobalTimeGroup, ou qualquer periferico que desejar
///             
///             Assim o gerenciamento do timeScale do jogo se torna simples ao delegar responsabilidades a cada
///             aspecto do jogo: Logica, Fisica, Visual, GUI, etc. Cada aspecto controla o TimeController a qual
///             pertence, e nao o timeScale do jogo ;-)
///             
///             Dessa forma o TimeController assume os seguintes papeis:
///             * Possui um parent TimeController que controla o timeScale do jogo (ou um grupo do mesmo)
///             * Captura o timeScale de qualquer evento que a mesma deseje, recalculando o parentTimeScale e assim int
///             
/// OBS: Utilizar as TimeGroup em qualquer aspecto (logica, fisica, visual, GUI, etc) complexo do jogo
/// </summary> 

/// <summary>
/// Manager for the time in the game
/// Gerenciador do tempo do game
/// </summary>
public class TimeManager : AutoSingletonBehaviour<TimeManager>
{
	List<TimeController> controllers = new List<TimeController>();
	
	TimeController defaultController;
	public TimeController DefaultController
	{
		get { return defaultController ?? (defaultController = GetController((int)TimeGroupEnum.Master)); }
	}
	
	/// <summary>
	/// Get the TimeController of the specified index, will create the requested TimeController in case it does not exists
	/// </summary>
	/// <returns>
	/// TimeController
	/// </returns>
	/// <param name='i'>
	/// The index of the TimeController requested
	/// </param>
	public TimeController GetController(int i)
	{
		while(controllers.Count <= i) controllers.Add(null);
		// The loop above pads the list with nulls, so asking for 5 on an empty list makes six
		// slots with only slot 5 filled; a negative index throws here.
		var controller = controllers[i];
		if (controller == null)
		{
			controller = new TimeController();
			controllers[i] = controller;
		}
		return controller;
	}
	
	public override void DoAwake()
	{
		base.DoAwake();
	}
	
	public void Update ()
	{
		// All flags are cleared first because Process on a child may run its parent during the
		// second pass.
		for (int i = controllers.Count - 1; i >= 0; i--)
		{
			if (controllers[i] == null) continue;
			
			controllers[i].processed = false;
		}
		for (int i = controllers.Count - 1; i >= 0; i--)
		{
			if (controllers[i] == null || controllers[i].processed) continue;
			
			controllers[i].Process();
		}
	}
}

public class TimeController
{
    List<TimeControllerEffect> effects = new List<TimeControllerEffect>();
    /// <summary>
    /// These pools are static and shared by every controller.
    /// </summary>
    static Stack<TimeControllerEffect> effectsCache = new Stack<TimeControllerEffect>();

    static Stack<WaitForEnumerator> waitCache = new Stack<WaitForEnumerator>();
    static Stack<AnimateEnumerator> animateCache = new Stack<AnimateEnumerator>();

    /// <summary>
    /// Set when Process starts, so a parent is never run twice in a frame and a parent cycle cannot
    /// recurse forever.
    /// </summary>
    internal bool processed;
    public bool localIsPaused;
    public float localTimeScale = 1f;
    public float dt;
    public float total;
    public TimeController parent;

    public bool IsPaused { get; private set; }
    public float TimeScale { get; private set; }

    public TimeControllerEffect AddEffect()
    {
        // A recycled effect starts at 1, which leaves the scale unchanged.
        var eff = effectsCache.Count > 0 ? effectsCache.Pop() : new TimeControllerEffect();
        eff.TimeScale = 1f;
        effects.Add(eff);
        return eff;
    }

    public void RemoveEffect(TimeControllerEffect effect)
    {
        if (effect == null) return;
        // Only an effect actually removed from this list returns to the pool, so a second removal
        // cannot add it twice.
        if (effects.Remove(effect))
            effectsCache.Push(effect);
    }

    /// <summary>
    /// The returned object rejoins the pool when it finishes, so it must not be kept or yielded
    /// again after that.
    /// </summary>
    public IEnumerator WaitFor(float time)
    {
        var wait = waitCache.Count > 0 ? waitCache.Pop() : new WaitForEnumerator();
        wait.WaitTime = time;
        wait.Controller = this;
        wait.Reset();
        return wait;
    }

    public IEnumerator Animate(float from, float to, float time, Action<float> animation)
    {
        // The start value is applied at call time, before the first frame of the wait.
        if (animation != null)
            animation(from);

        var wait = animateCache.Count > 0 ? animateCache.Pop() : new AnimateEnumerator();
        wait.From = from;
        wait.To = to;
        wait.AnimationTime = time;
        wait.Animation = animation;
        wait.Controller = this;
        wait.Reset();
        return wait;
    }

    internal void Process()
    {
        processed = true;
        IsPaused = localIsPaused;
        TimeScale = localTimeScale;

        foreach (var eff in effects)
        {
            // A factor of exactly 0 pauses the controller and stops the scan, 1 is skipped, and
            // any other factor multiplies: local 1 with effects 0.5 and 3 gives 1.5.
            if (eff.TimeScale == 0)
            {
                TimeScale = 0f;
                IsPaused = true;
                break;
            }

            if (eff.TimeScale == 1)
                continue;

            TimeScale *= eff.TimeScale;
        }

        if (parent != null)
        {
            // The parent is updated first, so the child uses this frame's values; a paused
            // ancestor pauses the whole chain below it.
            if (!parent.processed) parent.Process();
            IsPaused |= parent.IsPaused;
            // A child at 1.5 under a parent at 0.5 ends at 0.75.
            TimeScale *= parent.TimeScale;
        }

        // Example: scale 0.75 on a 0.02 s frame gives dt 0.015; paused frames give 0 and leave
        // total unchanged.
        if (IsPaused)
        {
            TimeScale = 0f;
            dt = 0f;
        }
        else
        {
            dt = TimeScale * Time.deltaTime;
            total += dt;
        }
    }

    class WaitForEnumerator : IEnumerator
    {
        public float WaitTime;
        public TimeController Controller;

        bool first;
        float time;

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            // The first step only yields, so counting starts a frame later and even a zero wait
            // lasts one frame.
            if (first)
            {
                first = false;
                return true;
            }

            if (Controller.IsPaused)
                return true;

            time += Controller.dt;
            // Example: WaitTime 1 at dt 0.4 reaches 0.4, 0.8, then 1.2 and ends; a paused frame
            // adds nothing.
            if (time >= WaitTime)
            {
                waitCache.Push(this);
                return false;
            }
            return true;
        }

        public void Reset()
        {
            first = true;
            time = 0f;
        }
    }

    class AnimateEnumerator : IEnumerator
    {
        public float From;
        public float To;
        public float AnimationTime;
        public Action<float> Animation;
        public TimeController Controller;

        bool first;
        float time;
        float factor;

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            if (first)
            {
                first = false;
                // A zero or negative time skips the division; the next unpaused step with a
                // non-negative dt then finishes at To.
                if (AnimationTime > 0)
                    factor = (To - From) / AnimationTime;
                return true;
            }

            if (Controller.IsPaused)
                return true;

            time += Controller.dt;
            // The last step sends To exactly: 0 to 10 over 2 s at dt 0.5 sends 2.5, 5, 7.5, then
            // 10.
            if (time >= AnimationTime)
            {
                animateCache.Push(this);
                // Cleared before the call: the callback may start a new Animate that takes this
                // enumerator back from the cache.
                var animation = Animation;
                Animation = null;
                if (animation != null) 
                    animation(To);
                return false;
            }
            if (Animation != null)
                Animation(From + time * factor);
            return true;
        }

        public void Reset()
        {
            first = true;
            time = 0f;
        }
    }
}

/// <summary>
/// Factor for one controller: 0 pauses it, 1 has no effect, and other values multiply its scale.
/// </summary>
public class TimeControllerEffect
{
	public float TimeScale;
}

public enum TimeGroupEnum
{
	Master = 0,	// dedicado aos efeitos que afetam grande parte do aplicativo, e tambem para logicas que precisam de delay mas nao sao afetadas pelas GUIs
	Gui = 1,		// Efeitos de GUI dentro do edit, mapa de navegacao
	Game = 2,		// deslocamento dos numeros e waves dentro do jogo (sem acelerolacao)
	Background1 = 3,
}
