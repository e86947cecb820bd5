using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

using FMOD.Studio;

public class Player : MonoBehaviour {

	public float powerCooldown = 10.0f;

    public bool endWaveInvincible { get; set; }
    public bool powerInvincible { get; set; }
    public bool powerRunning { get; private set; }
    public bool powerUsed { get; private set; }
    public int flipperCount { get; set; }

    public Shoot shoot { get; private set; }
    public bool punching { get; private set; }

    public Shoot shootPrefab;

    private const float PINBALL_RANGE = 70.0f;
    private const float PINBALL_STRENGTH = 1000.0f;

    private const float SHOCKWAVE_RANGE = 50.0f;
    private const float SHOCKWAVE_STRENGTH = 150.0f;

    private bool move;
    private bool dontTurn;

	public float maxSpeed = 100.0f;
    public float punchIntensity = 100.0f;
    public float punchShakeIntensity = 1.0f;
    public float punchShakeDuration = 0.5f;
    public bool punchShakeSmooth = true;
    public float hitWallShakeIntensity = 1.0f;
    public float hitWallShakeDuration = 0.15f;
    public bool hitWallShakeSmooth = true;


    private bool interactivity;

    public int id;

    public bool invincible;

    public static Player instance { get; private set; }

    public TrailRenderer trailRenderer { get; private set; }
    public Rigidbody2D r2D { get; private set; }
    public Collider2D col2D { get; private set; }

    public Transform spriteRenderer;
    public Transform container;

    private Animator animator;
    private SpriteRenderer sprite;

    public bool isInSonicMode {
        get
        {
            return animator.GetCurrentAnimatorStateInfo(0).IsName("ball");
        }
    }

    public bool isInvincible
    {
        get
        {
            return invincible || endWaveInvincible || powerInvincible;
        }
    }

    private bool dead;

    private Quaternion initialRotation;

    private Quaternion currentRotation;
    private float punchAngle;

	private Vector2 previousVelocity = Vector2.zero;

    private bool allowLastPunch;

	private bool ball;
	
	private float currentDrag;
    private Vector3 currentContainerPosition;
    private float currentTrailTime;
    private float currentAngularDrag;
    private float currentMaxSpeed;

    private EventInstance lovePower;
    
    public bool GetInteractivity()
    {
        return interactivity;
    }

    public bool IsDead()
    {
        return dead;
    }

    public void StartMove()
    {
        move = true;
    }

    public void UpdateInteractivity(bool value)
    {
        interactivity = value;
    }

    public void ActivatePower()
    {

		powerRunning = true;
        powerUsed = true;

        StopHook();
        
        ScreenFlash.instance.Flash();

        if (id == 0)
        {
            DoShockwave();
        }
        else if (id == 1)
        {
            StartCoroutine(Paintball());
        }
        else if (id == 2)
        {
            StartCoroutine(DoNinja());
        }
        else if (id == 3)
        {
            StartCoroutine(Love());
        }
	}

    private void DoShockwave()
    {

        Shockwave.instance.Burst();

        IList<Mob> mobs = GameState.instance.currentMobs;
        IList<Fire> fires = GameState.instance.currentFires;
        foreach (var mob in mobs)
        {
            ApplyShockwave(mob);
        }
        foreach (var f in fires)
        {
            ApplyShockwave(f);
        }

        Camera2D.instance.Shake(0.5f, 5, true, null);

        FMODUtils.Play(Sounds.ktPowerShockwave, false, transform);

        powerRunning = false;
    }

    private IEnumerator DoNinja()
    {

        var currentSpeed = r2D.velocity.magnitude;
        var black = new Color(0.03f, 0.03f, 0.03f);

        foreach (var s in Level.instance.sprites)
        {
            s.material.SetColor("_Color", black);
        }

        Ninja.instance.Burst();

        FMODUtils.Play(Sounds.ktPowerNinja, true, transform);
        SoundManager.instance.SetPowerNinjaMix(true);
        
        allowLastPunch = false;
        interactivity = false;
        powerInvincible = true;
        var currentSizeSmoothTime = Camera2D.instance.sizeSmoothTime;
        Camera2D.instance.sizeSmoothTime = 0;

        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Mob"), LayerMask.NameToLayer("Player"), true);
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Projectile"), LayerMask.NameToLayer("Player"), true);

        KingTongueMain.timeScale = 0.05f;

        yield return new WaitForSeconds(0.005f);

        Camera2D.instance.sizeSmoothTime = currentSizeSmoothTime;
        Camera2D.instance.UpdateOverride(true, 0.2f);

        FMODUtils.Play(Sounds.ktPowerNinjaLines, false, transform);

        yield return new WaitForSeconds(0.02f);

        var mobs = GameState.instance.currentMobs.Where(mob => mob.visible).ToArray();        
        var extraPositions = new List<Vector2>();
        Vector2? lastPosition = null;

        for (var i = mobs.Length; i <= 6; i++)
        {
            lastPosition = RandomPosition(lastPosition);
            extraPositions.Add(lastPosition.Value);
        }
        
        var deltas = new List<Vector2>();

        var currentDirection = r2D.velocity.normalized;

        col2D.enabled = false;
        r2D.isKinematic = true;
        r2D.drag = 70.0f;
        maxSpeed = 1000.0f;
        container.transform.localScale = Vector3.zero;

        foreach (var extraPosition in extraPositions)
        {
            container.transform.position = extraPosition;
            yield return new WaitForSeconds(0.004f);
            FMODUtils.Play(Sounds.ktPowerNinjaUp, false, transform);
        }

        foreach (var mob in mobs)
        {
            deltas.Add((mob.transform.position - container.transform.position).normalized * 200);
            container.transform.position = mob.transform.position;
            yield return new WaitForSeconds(0.004f);
            FMODUtils.Play(Sounds.ktPowerNinjaUp, false, transform);
        }

        container.transform.localPosition = currentContainerPosition;
        col2D.enabled = true;
        r2D.isKinematic = false;
        r2D.velocity = currentDirection * maxSpeed;
        container.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(0.05f);
        
        SoundManager.instance.SetPowerNinjaMix(false);
        FMODUtils.Play(Sounds.ktPowerNinjaEnd, false, transform);

        for (var i = 0; i < mobs.Length; i++)
        {
            if (mobs[i] != null)
            {
                mobs[i].Explode(Mob.DestroyedBy.NINJA, deltas[i]);
            }
        }

        Camera2D.instance.Shake(0.05f, 30, true, null);

        ScreenFlash.instance.Flash();
        Ninja.instance.Stop(false);
        
        if (GameState.instance.currentMobs.Count == 0)
        {
            GameState.instance.ExplodeFires();
        }

        Camera2D.instance.UpdateOverride(false, null);
        
        maxSpeed = currentMaxSpeed;
        r2D.drag = currentDrag;
        r2D.velocity = r2D.velocity.normalized * currentSpeed;

        foreach (var s in Level.instance.sprites)
        {
            s.material.SetColor("_Color", Color.white);
        }

        interactivity = true;
        allowLastPunch = true;

        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Mob"), LayerMask.NameToLayer("Player"), false);
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Projectile"), LayerMask.NameToLayer("Player"), false);

        while (KingTongueMain.timeScale < KingTongueMain.defaultTimeScale)
        {
            yield return null;

            if (!Pause.instance.paused)
            {
                KingTongueMain.timeScale += Time.unscaledDeltaTime * 3;
            }
        }

        KingTongueMain.ResetTimeScale();

        powerInvincible = false;

        powerRunning = false;
    }

    private static Vector2 RandomPosition(Vector2? awayFrom)
    {
        var cam = Camera2D.instance.cam;
        var w = cam.aspect * cam.orthographicSize * 0.95f;
        var h = cam.orthographicSize * 0.95f;
        var minDist = Mathf.Min(cam.orthographicSize * 1.6f, Mathf.Max(w, h));

        Vector2 position;

        do {
            position = new Vector2(
                cam.transform.position.x + Random.Range(-w, w),
                cam.transform.position.y + Random.Range(-h, h)
            );
        } while (awayFrom != null && Vector2.Distance(position, awayFrom.Value) < minDist);

        return position;
    }

	private IEnumerator Paintball()
	{

        FMODUtils.Play(Sounds.ktPowerPaintball, false, transform);
        SoundManager.instance.SetPowerPaintballMix(true);

		FlipperStart.instance.Burst();
        powerInvincible = true;

        Flipper.instance.Burst();

        bool warn = false;

        for (float t = 0.0f; t < 7.5f; t += Time.deltaTime)
        {
            if (!warn && t > 6.0f)
            {
                warn = true;
                Flipper.instance.Stop(false);
                FlipperWarn.instance.Burst();
            }

            foreach (var mob in GameState.instance.currentMobs)
            {
                Vector2 distance = (transform.position - mob.transform.position).To2D();
                float amount = 1.0f - (distance.magnitude / PINBALL_RANGE);

                if (amount > 0.0f)
                {
                    mob.r2D.AddForce(distance.normalized * (0.5f + (0.5f * amount)) * PINBALL_STRENGTH, ForceMode2D.Force);
                }
            }

            yield return null;
        }

        FlipperWarn.instance.Stop(false);
        powerInvincible = false;
        powerRunning = false;

        SoundManager.instance.SetPowerPaintballMix(false);
	}

    private void ApplyShockwave(Element element)
    {
        var distance = (element.transform.position - transform.position).To2D();
        var amount = 1.0f - (distance.magnitude / SHOCKWAVE_RANGE);

        if (amount > 0.0f)
        {
            element.ApplyShockwave(distance.normalized * (0.7f + (0.3f * amount)) * SHOCKWAVE_STRENGTH);
        }
    }

    private IEnumerator Love()
    {
        powerInvincible = true;

        SoundManager.instance.SetPowerLoveMix(true);
        lovePower = FMODUtils.Play(Sounds.qtPowerLoveIn, true, transform);

        var loveParticle = Resources.Load("Particles/love");

        for (float t = 0.0f; t < 10.0f; t += Time.deltaTime)
        {
            foreach (var mob in GameState.instance.currentMobs)
            {
                if (mob.Freeze())
                {
                    var love = mob.GetComponentInChildren<Love>();

                    if (love == null)
                    {
                        GameObject particle = (GameObject)Instantiate(loveParticle, new Vector3(), Quaternion.identity);
                        particle.name = loveParticle.name;
                        particle.transform.SetParent(mob.transform, false);
                        love = particle.GetComponent<Love>();
                    }

                    love.Burst();
                }
            }

            yield return null;
        }

        ScreenFlash.instance.Flash();
        
        lovePower.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        FMODUtils.Play(Sounds.qtPowerLoveOut, false, transform);
        SoundManager.instance.SetPowerLoveMix(false);

        foreach (var mob in GameState.instance.currentMobs)
        {
            if (mob.Unfreeze())
            {
                var love = mob.GetComponentInChildren<Love>();

                if (love != null)
                {
                    love.Stop(false);
                }
            }
        }

        powerInvincible = false;
        powerRunning = false;
    }

    public void Kill()
    {
		shoot.Stop();
        gameObject.layer = LayerMask.NameToLayer("Pieces");
        animator.SetTrigger("Death");
		r2D.angularDrag = 1;
		r2D.AddTorque(Random.Range(20.0f, 30.0f) * (Random.value > 0.5f ? 1 : -1), ForceMode2D.Impulse);
        dead = true;
        punching = false;
#if !UNITY_EDITOR
        Handheld.Vibrate();
#endif

        ScreenFlash.instance.Flash();

        switch(id)
        {
        case 0:
            FMODUtils.Play(Sounds.ktDeath, true, transform);
            break;
        case 1:
            FMODUtils.Play(Sounds.htDeath, true, transform);
            break;
        case 2:
            FMODUtils.Play(Sounds.dtDeath, true, transform);
            break;
        case 3:
            FMODUtils.Play(Sounds.qtDeath, true, transform);
            break;
        }

        PowerReady.instance.Stop(false);
        StartCoroutine (SlowMotion ());
    }

	private IEnumerator SlowMotion()
	{
        var black = new Color(0.03f, 0.03f, 0.03f);

        foreach (var s in Level.instance.sprites)
        {
            s.material.SetColor("_Color", black);
        }

        yield return new WaitForSeconds(0.05f);
        
        KingTongueMain.timeScale = 0;
        float duration = 1.0f;

        while(duration > 0)
        {
            yield return null;

            if (!Pause.instance.paused)
            {
                duration -= Time.unscaledDeltaTime;
            }
        }

        KingTongueMain.ResetTimeScale ();

        foreach (var s in Level.instance.sprites)
        {
            s.material.SetColor("_Color", Color.white);
        }
	}

    public void Kick(float angle, bool isProjectile)
    {
        Camera2D.instance.Shake(punchShakeDuration, punchShakeIntensity, punchShakeSmooth, transform.position);

        if (!allowLastPunch)
        {
            return;
        }
        punchAngle = Mathf.Cos (angle * Constants.DEG2RAD) > 0 ? 0 : 180;

        if (GameState.instance.LastOne() && isProjectile)
        {
            StartCoroutine (LastPunch(LastType.Kick));

        } else {

            animator.SetTrigger ("Punch");
        }
    }

    public void Punch(float angle)
    {
		if (!allowLastPunch)
		{
			return;
		}
        punchAngle = Mathf.Cos (angle * Constants.DEG2RAD) > 0 ? 0 : 180;

		if (GameState.instance.LastOne())
        {
            StartCoroutine (LastPunch(LastType.Punch));

        } else {
			
            animator.SetTrigger ("PunchKill");
        }
	}

    public void Keke (float angle)
    {
        if (!allowLastPunch)
        {
            return;
        }
        punchAngle = Mathf.Cos (angle * Constants.DEG2RAD) > 0 ? 0 : 180;

        if (GameState.instance.LastOne())
        {
            StartCoroutine (LastPunch(LastType.Keke));
        }
    }

    private void UpdateRotation()
    {
        float angle = currentRotation.eulerAngles.z;

        if (Mathf.Cos (angle * Constants.DEG2RAD) < 0)
        {
            spriteRenderer.localRotation = Quaternion.Euler(0, 0, angle + 180);
            spriteRenderer.localScale = new Vector3(-1, 1);

        } else {

            spriteRenderer.localRotation = currentRotation;
            spriteRenderer.localScale = Vector3.one;
        }
    }

    private IEnumerator LastPunch(LastType lastType)
	{

        switch(id)
        {
        case 0:
    		FMODUtils.Play(Sounds.ktLastPunch, true, null);
            break;
        case 1:
            FMODUtils.Play(Sounds.htLastPunch, true, null);
            break;
        case 2:
            FMODUtils.Play(Sounds.dtLastPunch, true, null);
            break;
        case 3:
            FMODUtils.Play(Sounds.qtLastPunch, true, null);
            break;
        }

		SoundManager.instance.SetLastPunchMix(true);

        endWaveInvincible = true;

		allowLastPunch = false;

		shoot.Stop();

		string trigger = "Last";

        switch(lastType)
		{
	    	case LastType.Kick:
		        trigger = trigger + "Kick";
		        break;
		    case LastType.Punch:
		        trigger = trigger + "Punch";
		        break;
            case LastType.Keke:
                trigger = trigger + "Keke";
                break;
		}

        bool extraIllustration = Save.instance.HasExtraIllustration(id, lastType) && Random.value > 0.5f;
        trigger = trigger + (extraIllustration ? "2" : "1");

        animator.SetTrigger(trigger);

        interactivity = false;
        punching = true;

        currentRotation = Quaternion.Euler (0, 0, punchAngle);
		UpdateRotation();

        float currentMinZoom = Camera2D.instance.minZoom;
        float currentMaxZoom = Camera2D.instance.maxZoom;
        float currentSizeSmoothTime = Camera2D.instance.sizeSmoothTime;
        float currentFollowMinSmoothTime = Camera2D.instance.followMinSmoothTime;
        float currentFollowMaxSmoothTime = Camera2D.instance.followMaxSmoothTime;
        float currentFollowChangeSpeed = Camera2D.instance.followChangeSpeed;

        Camera2D.instance.minZoom = 15;
        Camera2D.instance.maxZoom = 15;
        Camera2D.instance.sizeSmoothTime = 0.008f;
        Camera2D.instance.followMinSmoothTime = 0.0f;
        Camera2D.instance.followMaxSmoothTime = 0.0f;
        Camera2D.instance.followChangeSpeed = 1000.0f;
        
        KingTongueMain.timeScale = 0.05f;

        Speedlines.instance.gameObject.SetActive(true);

        BlackLines.instance.Begin();

        GameState.instance.ExplodeFires();

        float baseDelta = 0;

        switch(id)
        {
        case 0:
            if (lastType == LastType.Kick)
            {
                baseDelta = (extraIllustration ? 80 : 40);
            } else if (lastType == LastType.Punch)
            {
                baseDelta = (extraIllustration ? 0 : 40);
            }
            break;
        case 1:
            if (lastType == LastType.Kick)
            {
                baseDelta = 0;
            } else if (lastType == LastType.Punch)
            {
                baseDelta = (extraIllustration ? 0 : -80);
            }
            break;
        case 2:
            if (lastType == LastType.Kick)
            {
                baseDelta = (extraIllustration ? 80 : 0);
            } else if (lastType == LastType.Punch)
            {
                baseDelta = -80;
            } else if (lastType == LastType.Keke)
            {
                baseDelta = (extraIllustration ? 0 : 40);
            }
            break;
        case 3:
            if (lastType == LastType.Kick)
            {
                baseDelta = 0;
            } else if (lastType == LastType.Punch)
            {
                baseDelta = 0;
            } else if (lastType == LastType.Keke)
            {
                baseDelta = 0;
            }
            break;
        }

        do {

            yield return null;

            float deltaAngle = baseDelta * Time.deltaTime;

            if (spriteRenderer.transform.localScale.x < 0)
            {
                float newZ = currentRotation.eulerAngles.z - deltaAngle;

                currentRotation = Quaternion.Euler (0, 0, newZ);
                spriteRenderer.localRotation = Quaternion.Euler (0, 0, newZ + 180);

            } else {

                currentRotation = Quaternion.Euler (0, 0, currentRotation.eulerAngles.z + deltaAngle);
                spriteRenderer.localRotation = currentRotation;
            }
        
        } while (punching);

        Camera2D.instance.minZoom = currentMinZoom;
        Camera2D.instance.maxZoom = currentMaxZoom;
        Camera2D.instance.sizeSmoothTime = currentSizeSmoothTime;
        Camera2D.instance.followMinSmoothTime = currentFollowMinSmoothTime;
        Camera2D.instance.followMaxSmoothTime = currentFollowMaxSmoothTime;
        Camera2D.instance.followChangeSpeed = currentFollowChangeSpeed;

        Speedlines.instance.gameObject.SetActive(false);
        BlackLines.instance.End(false);

        interactivity = true;

        KingTongueMain.ResetTimeScale();
	}

	void Awake()
	{
        instance = this;

        animator = GetComponentInChildren<Animator>();
        sprite = spriteRenderer.GetComponent<SpriteRenderer>();
        trailRenderer = GetComponentInChildren<TrailRenderer>();
        r2D = GetComponent<Rigidbody2D>();
        col2D = GetComponent<Collider2D>();

        flipperCount = 0;

        initialRotation = spriteRenderer.localRotation;
        currentRotation = initialRotation;

        currentContainerPosition = container.transform.localPosition;

        currentDrag = r2D.drag;
        currentAngularDrag = r2D.angularDrag;
        currentTrailTime = trailRenderer.time;
        currentMaxSpeed = maxSpeed;

        trailRenderer.time = 0;

        shoot = Instantiate(shootPrefab);
        shoot.name = shootPrefab.name;
        shoot.Init(gameObject);
        shoot.OnConnected += () =>
        {
            animator.SetBool("Connected", true);
        };
	}

    void FixedUpdate()
    {
        if (r2D.velocity.magnitude > maxSpeed)
        {
            r2D.velocity = r2D.velocity.normalized * maxSpeed;
        }
    }

    void Update () {

        if (dead || !move) return;

		var isMoving = r2D.velocity.magnitude > 0.1f || shoot.gameObject.activeSelf;

		if (Input.GetMouseButtonDown (0) && GUIUtility.hotControl == 0 && EventSystem.current.currentSelectedGameObject == null && interactivity) {

            if (shoot.gameObject.activeSelf)
            {
                StopHook();

            } else {

                StartHook(Camera.main.ScreenToWorldPoint (Input.mousePosition).To2D());
            }
		}

        container.localRotation = Quaternion.Inverse (transform.localRotation);

        if (punching) return;

        Vector2 direction;

		if (shoot.gameObject.activeSelf)
        {
            direction = (shoot.LastPoint() - transform.position).To2D().normalized;

        } else {

            if (r2D.velocity.EqualTo(Vector2.zero))
            {
                direction = new Vector2(spriteRenderer.localScale.x > 0 ? 1 : -1, 0);

            } else {

                dontTurn = dontTurn && Mathf.Abs(r2D.velocity.x) < 1f && Mathf.Abs(r2D.velocity.y) < 5f;

                direction = dontTurn ? new Vector2(spriteRenderer.localScale.x > 0 ? 1 : -1, 0) : r2D.velocity.normalized;
            }
        }

		var targetRotation = Quaternion.Euler (0, 0, Mathf.Atan2 (direction.y, direction.x) * Constants.RAD2DEG);
        var current = currentRotation.eulerAngles.z;
        var target = targetRotation.eulerAngles.z;
        var currentCos = Mathf.Cos(current * Constants.DEG2RAD);
        var targetCos = Mathf.Cos(target * Constants.DEG2RAD);

        if (currentCos < 0  && targetCos > 0 ||
            currentCos > 0  && targetCos < 0)
        {
            currentRotation = Quaternion.Euler(0, 0, Mathf.Atan2(Mathf.Sin(current * Constants.DEG2RAD), -currentCos) * Constants.RAD2DEG);
        }

        currentRotation = Quaternion.Slerp(currentRotation, targetRotation, Time.deltaTime * 10);

        UpdateRotation();

		animator.SetBool ("Moving", isMoving);
		animator.SetFloat ("Speed", r2D.velocity.magnitude);
	}

    public void StopHook()
    {
        if (!shoot.gameObject.activeSelf)
        {
            return;
        }

        shoot.Stop();

        animator.SetBool("Connected", false);
    }

    public void StartHook(Vector2 point)
    {
        Feedback.instance.Trigger(point);
        shoot.Grap(point);
        animator.SetTrigger ("Shoot");
        punching = false;
        FMODUtils.Play(Sounds.ktTongue, true, transform);
    }

    public void StartPunch()
    {
        punching = true;
        currentRotation = Quaternion.Euler (0, 0, punchAngle);
        UpdateRotation();
    }

    public void EndPunch()
    {
        punching = false;
    }

	void LateUpdate()
    {
		animator.ResetTrigger ("Shoot");
		animator.ResetTrigger ("HitWall");
		animator.ResetTrigger ("Punch");
        animator.ResetTrigger ("PunchKill");
        previousVelocity = r2D.velocity;
	}

    private void OnCollisionEnter2D(Collision2D collision)
    {
        bool isWall = collision.gameObject.layer == LayerMask.NameToLayer("Map");

        if (isWall)
        {
            flipperCount = 0;
            float delta = (previousVelocity - r2D.velocity).magnitude / maxSpeed;

            if (!Mathf.Approximately(0.0f, delta))
            {
                Camera2D.instance.Shake(delta * hitWallShakeDuration, delta * hitWallShakeIntensity, hitWallShakeSmooth);
            }

            FMODUtils.Play(Sounds.ktHitWall, false, "velocity", Mathf.Clamp01(delta), transform);

            if (delta > 0.5f)
            {
                HitWall.instance.Burst();
            }
        }

        if (dead) return;
        
        if (isWall)
        {
            animator.SetTrigger("HitWall");
        }

        if (Mathf.Abs(r2D.velocity.x) < 1)
        {
            if (Mathf.Abs(r2D.velocity.y) < 5)
            {
                dontTurn = true;
            }
        }
    }

    public IEnumerator Spawn()
    {
        while(r2D.isKinematic)
        {
            yield return null;
        }
    }

    public void ApparitionComplete()
    {
        trailRenderer.time = currentTrailTime;
        r2D.isKinematic = false;
    }

    public void AllowLastPunch()
    {
        allowLastPunch = true;
    }

	public void StartBall()
	{
		if (!ball)
		{
			FMODUtils.Play(Sounds.ktTransform, true, transform);
			ball = true;
		}
	}

	public void EndBall()
	{
		ball = false;
	}

	public void FootStep()
	{
		FMODUtils.Play(Sounds.ktHitWall, false, transform);
	}

    public void Reset()
    {
        enabled = true;
		shoot.Stop();
		move = false;
        dontTurn = false;
		interactivity = false;
		dead = false;
        currentRotation = initialRotation;
        UpdateRotation();
        transform.localRotation = Quaternion.Euler (0, 0, 0);
        container.localRotation = Quaternion.Euler (0, 0, 0);
		punching = false;
		previousVelocity = Vector2.zero;
        maxSpeed = currentMaxSpeed;
		allowLastPunch = false;
        powerRunning = false;
		ball = false;
        endWaveInvincible = false;
        powerInvincible = false;
        powerUsed = false;

        r2D.isKinematic = true;
        r2D.drag = currentDrag;
        r2D.angularDrag = currentAngularDrag;
        col2D.enabled = true;
        container.transform.localScale = Vector3.one;
        container.transform.localPosition = currentContainerPosition;

        var physicsMaterial = col2D.sharedMaterial;
        col2D.sharedMaterial = physicsMaterial;

        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Mob"), LayerMask.NameToLayer("Player"), false);
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Projectile"), LayerMask.NameToLayer("Player"), false);

        gameObject.layer = LayerMask.NameToLayer("Player");

        sprite.enabled = true;
        sprite.color = new Color(1, 1, 1, 1);
        
        foreach (var s in Level.instance.sprites)
        {
            s.material.SetColor("_Color", Color.white);
        }

		StopAllCoroutines();

		trailRenderer.time = 0;
        flipperCount = 0;

        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
}
