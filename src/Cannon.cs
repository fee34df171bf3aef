using UnityEngine;

/// <summary>
/// Equipment Action for the spinning cannons that pose aa threat to the player
/// </summary>
public class Cannon : MonoBehaviour
{
	[System.Serializable]
	public struct CannonInfo
	{
		public float initPause;
		public bool rotateCannon;
		public float fireRate;
		public int numFires;
	}
	
	public CannonInfo[] cannonInfos;
	public float speed = 0.1f;			// the speed of the left<->right movement
	public float MaxRot = 90;			// the amount of forwards/backwards rotation
	public float FireRate = 5;			// how long between shots (seconds)
	public float FirePower = 5;			// how fast each shot moves
	
	
	//private
	int cannonInfoIndex = 0;
	int shotsLeft;
	float fireCountDown;
	float initPauseCountDown;
	float startZAngle;
	float x;
	FiremanPrefabRegistry prefabRegistry;

	void Start()
	{
		startZAngle = this.transform.localRotation.eulerAngles.z;	// remeber the starting position
		fireCountDown = FireRate;			// init the count down
		shotsLeft = cannonInfos[0].numFires;
		fireCountDown = cannonInfos[0].fireRate;
		initPauseCountDown = cannonInfos[0].initPause;
	}
	
	
	void Update()
	{
		if(initPauseCountDown > 0)
		{
			initPauseCountDown -= Time.deltaTime;
			return;
		}
		
		//  Rotate cannon left and right (Z axis)
		bool rotateCannon = cannonInfos[cannonInfoIndex].rotateCannon;
		
		if(rotateCannon)
		{
			x += Time.deltaTime * speed;
			
			float newZAngle = Mathf.Sin(x) * MaxRot + startZAngle;

			//tilt the barrel
			this.transform.localRotation = Quaternion.Euler(this.transform.localRotation.eulerAngles.x, this.transform.localRotation.eulerAngles.y, newZAngle);
		}		
		//  Check Frre Rate
		fireCountDown -= Time.deltaTime;
		
		if (fireCountDown <= 0.0f)
		{
			Fire(); // Fire a shot
			
			if(--shotsLeft <= 0)
			{
				x = 0;
				
				cannonInfoIndex = (cannonInfoIndex + 1) % cannonInfos.Length;
				
				initPauseCountDown = cannonInfos[cannonInfoIndex].initPause;
				shotsLeft = cannonInfos[cannonInfoIndex].numFires;
				this.transform.localRotation = Quaternion.Euler(this.transform.localRotation.eulerAngles.x, this.transform.localRotation.eulerAngles.y, startZAngle);
			}
			
			fireCountDown = cannonInfos[cannonInfoIndex].fireRate;
		}
	}

	void Fire()
	{
		GameObject g = GameObject.Instantiate(FiremanPrefabRegistry.Get(FiremanPrefabRegistry.PrefabId.CannonFodder), this.transform.position, Quaternion.identity);
		
		CannonBall cball = EvbeDex.Find.ComponentOnGameObject<CannonBall>(this, g);
        cball.Shoot(this.transform.right * FirePower);
    }
}
