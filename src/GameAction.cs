/*
 * A small action framework in which each GameAction goes from Created to Started and then to
 * Finished or Terminated, ticking through Env.OnUpdate while started. Finish raises OnFinish,
 * which ActionSequence and ActionConditional use to chain their children. Terminate ends an action
 * silently and passes on to the running child. An action may finish inside its own Start, and the
 * composites handle that case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameAction
{
	public ActionState actionState = ActionState.Created;
	public event Action<GameAction> OnFinish;

	/// <summary>
	/// Removing before adding keeps a single Update subscription even if Start runs twice.
	/// </summary>
	public virtual void Start()
	{
		actionState = ActionState.Started;
		Env.OnUpdate -= Update;
		Env.OnUpdate += Update;
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Does nothing once the action has ended, and unlike Finish it never raises OnFinish.
	/// </summary>
	public virtual void Terminate()
	{
		if (actionState == ActionState.Finished || actionState == ActionState.Terminated)
		{
			return;
		}
		actionState = ActionState.Terminated;
		Release();
	}

	protected virtual void Release()
	{
		Env.OnUpdate -= Update;
	}

	/// <summary>
	/// Only the first end counts. Release runs before OnFinish, so the action no longer ticks when
	/// listeners react.
	/// </summary>
	protected void Finish()
	{
		if (actionState == ActionState.Finished || actionState == ActionState.Terminated)
		{
			return;
		}
		actionState = ActionState.Finished;
		Release();
		OnFinish.InvokeEvent(this);
	}
}

public class ActionSequence : GameAction
{
	private readonly List<GameAction> _actions;
	private int _current;
	private bool _starting;

	public ActionSequence(params GameAction[] actions)
	{
		_actions = new List<GameAction>(actions);
	}

	public ActionSequence(List<GameAction> actions)
	{
		_actions = new List<GameAction>(actions);
	}

	public override void Start()
	{
		base.Start();
		_current = -1;
		Next();
	}

	/// <summary>
	/// Starts the children in order and loops past any that finish inside their own Start;
	/// _starting stops OnActionFinish from re-entering Next during such a Start. For a call, then a
	/// trigger not yet true, then a call: the first call finishes in Start and the loop moves on,
	/// and the trigger makes the loop return. When the trigger's Update later finishes it,
	/// OnActionFinish calls Next to run the last call, the index passes the end and the sequence
	/// finishes. An empty list finishes at once.
	/// </summary>
	private void Next()
	{
		while (actionState == ActionState.Started)
		{
			if (++_current >= _actions.Count)
			{
				Finish();
				return;
			}
			GameAction action = _actions[_current];
			action.OnFinish += OnActionFinish;
			_starting = true;
			action.Start();
			_starting = false;
			if (action.actionState != ActionState.Finished)
			{
				return;
			}
		}
	}

	private void OnActionFinish(GameAction action)
	{
		action.OnFinish -= OnActionFinish;
		if (!_starting && _current < _actions.Count && action == _actions[_current])
		{
			Next();
		}
	}

	public override void Terminate()
	{
		// The state is read before base.Terminate changes it, so the current child is stopped only
		// if the sequence was running.
		bool running = actionState == ActionState.Started;
		base.Terminate();
		if (running && _current >= 0 && _current < _actions.Count)
		{
			_actions[_current].Terminate();
		}
	}
}

public class ActionCall : GameAction
{
	private readonly Action _action;

	public ActionCall(Action action)
	{
		_action = action;
	}

	public override void Start()
	{
		base.Start();
		_action.InvokeEvent();
		Finish();
	}
}

public class ActionTrigger : GameAction
{
	private readonly Func<bool> _predicate;

	public ActionTrigger(Func<bool> predicate)
	{
		_predicate = predicate;
	}

	public override void Start()
	{
		base.Start();
		// Checks at once, so a predicate that is already true finishes during Start without
		// waiting a frame.
		Update();
	}

	public override void Update()
	{
		if (actionState == ActionState.Started && _predicate())
		{
			Finish();
		}
	}
}

public class ActionConditional : GameAction
{
	private readonly Func<bool> _condition;
	private readonly GameAction _thenAction;
	private readonly GameAction _elseAction;
	private GameAction _chosen;

	public ActionConditional(Func<bool> conditionClause, GameAction thenAction, GameAction elseAction)
	{
		_condition = conditionClause;
		_thenAction = thenAction;
		_elseAction = elseAction;
	}

	public override void Start()
	{
		base.Start();
		// The condition is evaluated once, at Start, and a null branch finishes immediately.
		_chosen = _condition() ? _thenAction : _elseAction;
		if (_chosen == null)
		{
			Finish();
			return;
		}
		_chosen.OnFinish += OnChosenFinish;
		_chosen.Start();
	}

	private void OnChosenFinish(GameAction action)
	{
		action.OnFinish -= OnChosenFinish;
		Finish();
	}

	public override void Terminate()
	{
		bool running = actionState == ActionState.Started;
		base.Terminate();
		if (running && _chosen != null)
		{
			_chosen.Terminate();
		}
	}
}

public class ActionWait1Frame : GameAction
{
	/// <summary>
	/// Runs on the first Env.OnUpdate after Start, so the action lasts one update.
	/// </summary>
	public override void Update()
	{
		if (actionState == ActionState.Started)
		{
			Finish();
		}
	}
}

public class ActionDelayRealtimeSec : GameAction
{
	private readonly float _seconds;
	private float _endTime;

	public ActionDelayRealtimeSec(float seconds)
	{
		_seconds = seconds;
	}

	public override void Start()
	{
		base.Start();
		// Uses real time since startup, which Time.timeScale does not affect; zero or negative
		// seconds finish during Start.
		_endTime = Time.realtimeSinceStartup + _seconds;
		Update();
	}

	public override void Update()
	{
		if (actionState == ActionState.Started && Time.realtimeSinceStartup >= _endTime)
		{
			Finish();
		}
	}
}
