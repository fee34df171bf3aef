/*
 * Tags a launched object with its item kind and can turn off all of its own colliders for a set
 * time, turning them back on in Update once the time runs down; IsFragment groups the three
 * fragment kinds for scoring.
 */
using UnityEngine;

public class SlowpokeItem : MonoBehaviour
{
    public enum Type
    {
        Standard,
        Currency,
        Fragment1,
        Fragment2,
        Fragment3,
        AddTime,
    }

    public Type type;
    
	private float cooldownTime;
    private Collider[] colliderComponents;

    private void Awake()
    {
        colliderComponents = GetComponents<Collider>();
    }

    void Update()
	{
		if (cooldownTime > 0f)
		{
			cooldownTime -= Time.deltaTime;
			if (cooldownTime <= 0f)
			{
			    SetColliderEnabled(true);
			}
		}
	}

	/// <summary>
	/// Calling this during a running cooldown restarts it with the new length.
	/// </summary>
	public void StartCollisionCooldown(float cooldownTime)
	{
		this.cooldownTime = cooldownTime;
	    SetColliderEnabled(false);
	}


	private void SetColliderEnabled(bool value)
	{
	    for (int i = 0; i < colliderComponents.Length; i++)
	    {
	        colliderComponents[i].enabled = value;
	    }
    }

    public static bool IsFragment(Type type)
    {
        switch (type)
        {
            case Type.Fragment1:
            case Type.Fragment2:
            case Type.Fragment3:
                return true;
            default:
                return false;
        }
    }
}
