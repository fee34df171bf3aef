/*
 * Shows or hides its own GameObject by comparing the player's current progression state against
 * one or two states set in the inspector. Start subscribes to progress updates and evaluates once,
 * so the visibility is right before any update arrives. Every update re-runs the same comparison,
 * and OnDestroy removes the handler. The handler is a plain event and stays attached while the
 * object is hidden, so a later update can show it again.
 */
using UnityEngine;

public class AvailableInProgression : MonoBehaviour
{
	private enum Op
	{
		Equal,
		NotEqual,
		Greater,
		Less,
		InRange
	}

	[Header("enabled=currentState op thisState - Hover for tool tip!")]
	[Tooltip("The operation is used as gameObject enabled when 'currentState op state'\n\nEqual - The game object will be enabled when the current state matches the state defined in this component\n\nNot equal - The game object will be enabled when the current state is anything other than the state defined in this component\n\nGreater - The game object will be enabled when the current state is greater than the state defined in this component.\n\nLess - The game object will be enabled when the current state is less than the state defined in this component.\n\nRange - The game object will be enabled when the current state is greater or equal to state and lower or equal to state2")]
	[SerializeField]
	private Op op;

	[SerializeField]
	private Progression.GameState state;

	[SerializeField]
	private Progression.GameState state2;

	private void Start()
	{
		// Start only runs on an object that begins active, so an object that starts inactive never
		// subscribes.
		Signals.PlayerProgressStateUpdated.Dispatched += OnProgressionStateUpdated;
		Evaluate();
	}

	private void OnDestroy()
	{
		Signals.PlayerProgressStateUpdated.Dispatched -= OnProgressionStateUpdated;
	}

	private void OnProgressionStateUpdated(int newState)
	{
		Evaluate();
	}

	private void Evaluate()
	{
		bool active = false;
		switch (op)
		{
		case Op.Equal:
			active = (EvbeDex.SingletonBehavior<Progression>.Instance.currentState == state);
			break;
		case Op.NotEqual:
			active = !(EvbeDex.SingletonBehavior<Progression>.Instance.currentState == state);
			break;
		case Op.Greater:
			active = (EvbeDex.SingletonBehavior<Progression>.Instance.currentState > state);
			break;
		case Op.Less:
			active = (EvbeDex.SingletonBehavior<Progression>.Instance.currentState < state);
			break;
		// The range is inclusive at both ends: with state 2 and state2 4, current states 2, 3 and
		// 4 enable the object and 5 hides it.
		case Op.InRange:
			active = (EvbeDex.SingletonBehavior<Progression>.Instance.currentState >= state && !(EvbeDex.SingletonBehavior<Progression>.Instance.currentState > state2));
			break;
		}
		base.gameObject.SetActive(active);
	}
}
