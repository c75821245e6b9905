/*
 * Runs one snake-like character through spawning, steering, pickups, timed power-ups, damage and
 * death; the isMyPlayer flag marks the local player, whose changes also go to the camera and
 * UIManager. Start caches components and parks the object far away, and init then resets stats
 * from the CharacterType, picks a spawn point, chooses sprites and builds or resizes the tail;
 * init relies on the _transform that Start caches. Each frame, Update expires power-up
 * stopwatches, charges or drains specialPowerValue, asks GameManager to resolve tail attacks and
 * checks nearby egg bullets. FixedUpdate turns toward the joystick direction, drags the tail along
 * the recorded Path and applies force. Trigger callbacks change the stats and mode flags that
 * Update and RepositionBodyParts read, and damage goes through decreaseLife, which ends the local
 * game or re-runs init for any other player.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Extensions;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    protected Rigidbody2D _rigidbody;
    protected Transform _transform;
    protected Transform cameraTransform;
    protected Collider2D _collider2D;
    protected SpriteRenderer spriteRenderer;

    /// <summary>
    /// baseScale is the body's normal scale, bigScale its scale during the attack power-up, and
    /// tailScale the scale of the first tail part; init overwrites all three for each
    /// CharacterType.
    /// </summary>
    protected Vector3 baseScale = new Vector3(1, 1, 1);
    protected Vector3 bigScale = new Vector3(1, 1, 1);
    protected Vector3 tailScale = new Vector3(1, 1, 1);

    /// <summary>
    /// Speeds used inside an egg; goToSpecialMode uses IN_EGG_MAX_SPEED in place of IN_EGG_SPEED
    /// while the player is in an egg.
    /// </summary>
    protected float IN_EGG_SPEED = 8f;
    protected float IN_EGG_MAX_SPEED = 14f;
    
    /// <summary>
    /// Force magnitude that FixedUpdate applies each physics step. It is switched between
    /// BASE_SPEED, MAX_SPEED and the egg speeds, and init overwrites BASE_SPEED and MAX_SPEED for
    /// each type.
    /// </summary>
    protected float speed;
    protected float BASE_SPEED = 40.0f;
    protected float MAX_SPEED = 75.0f;

    /// <summary>
    /// In this class these targeting fields are only reset to null, in OnTriggerEnter2D and
    /// OnTriggerExit2D.
    /// </summary>
    public TailPart lastUnreachedTailPart;
    public Stopwatch targetEngagedStartTime;
    /// <summary>
    /// Each power-up stopwatch starts when its pickup is taken. Update sets it back to null once
    /// more than SPECIAL_MODE_TIME milliseconds have passed, and a second pickup before then
    /// restarts the full duration.
    /// </summary>
    protected Stopwatch specialSkillStopWatch;
    protected Stopwatch specialAttackStopWatch;
    protected Stopwatch specialLifeStopWatch;
    
    public GameObject targetGameObject;
    /// <summary>
    /// Fractional stats: pickups add 0.25 or less, and addCollectableToMe uses the floor of the
    /// current value to choose the increment.
    /// </summary>
    public float attack;
    protected float skill;
    protected int agility;
    protected float life;
    protected CharacterType characterType;
    
    /// <summary>
    /// Turned on by goToSpecialMode; while it is on and no skill power-up is active, Update drains
    /// specialPowerValue, which stays within 0 to 100.
    /// </summary>
    public bool isInSpecialMode=false;
    protected float specialPowerValue;
    
    protected readonly float FIXED_LOOK_RANGE = 10;
    protected float LOOK_RANGE = 10;
    protected readonly float EGG_LOOK_RANGE = 18;
    
    
    /// <summary>
    /// score counts pickups, tail hits and eggs; foodValue, eggValue and spermValue are tallies
    /// that killMyself passes to the end panel.
    /// </summary>
    protected int score;
    private int foodValue;
    private int eggValue;
    private int spermValue;

    /// <summary>
    /// Length of every timed power-up in milliseconds, five seconds.
    /// </summary>
    protected readonly long SPECIAL_MODE_TIME = 5000;
    protected bool isInSpecialAttackMode = false;
    protected bool isInSpecialSkillMode = false;
    protected bool isInSpecialLifeMode = false;
    protected SpriteRenderer power_up_aura_spriteRenderer = null;
    public Sprite power_up_aura_beceri;
    public Sprite power_up_aura_hayat;
    public Sprite power_up_aura_saldiri;
    protected bool isMyPlayer = true;
    
    public Sprite scoutSprite;
    public Sprite soldierSprite;
    public Sprite tankSprite;
    public Sprite clusterSprite;
    public Sprite ghostSprite;
    public GameObject scoutSpriteAnim;
    public GameObject soldierSpriteAnim;
    public GameObject tankSpriteAnim;
    public GameObject clusterSpriteAnim;
    public GameObject ghostSpriteAnim;
    private GameObject selectedAnim;

    public Color colorScout;
    public Color colorSoldier;
    public Color colorTank;
    public Color colorCluster;
    public Color colorGhost;
    public Color selectedColor;

    public string name;
    public bool isInEgg = false;
    /// <summary>
    /// isAttackable refuses hits for 500 ms after this time.
    /// </summary>
    public DateTime lastHitDateTime;
    
    /// <summary>
    /// Started only for the local player in init; killMyself reads it as whole seconds survived.
    /// </summary>
    public Stopwatch surviveTime = null;

    public Text nameTxt;
    public Image specialPowerButtonImage;
    

    /// <summary>
    /// TargetForward is the joystick angle in degrees, possibly negative, and ForwardAngle is the
    /// current heading in [0, 360), which SetRotation turns toward the target at TurnRate degrees
    /// per second.
    /// </summary>
    protected Vector2 direction;
    protected float ForwardAngle;
    protected float TargetForward;

    public TailPart head;

    /// <summary>
    /// bodyParts[0] is head, which wraps this object's own transform; indices 1 to TAIL_LENGTH are
    /// the instantiated segments, so the list holds TAIL_LENGTH + 1 entries.
    /// </summary>
    public List<TailPart> bodyParts;

    protected float TurnRate = 650.0f;
    /// <summary>
    /// init sets this to 6 for every type before addTailParts runs. manageTailLifeStatus indexes
    /// TAIL_LENGTH-4 to TAIL_LENGTH, so with 6 it toggles parts 2 to 6 and part 1 stays visible.
    /// </summary>
    public int TAIL_LENGTH = 7;

    /// <summary>
    /// Head positions recorded each physics step, newest at its head; RepositionBodyParts walks it
    /// to place each segment.
    /// </summary>
    public Path currentPath;

    public GameObject bodyPrefab;
    
    /// <summary>
    /// Caches components; stats set here for the UI are still the field defaults, because init
    /// assigns the per-type values later.
    /// </summary>
    protected void Start()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _transform = GetComponent<Transform>();
        cameraTransform = Camera.main.transform;
        _collider2D = GetComponent<Collider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Parks the object at float max so it stays out of view until init moves it to a spawn
        // point.
        _transform.position = new Vector3(Single.MaxValue,Single.MaxValue,0);
        
        if (isMyPlayer)
        {
            UIManager.Instance.setSkillPowerText(100);
            UIManager.Instance.setLifePowerText(life);
            UIManager.Instance.setAttackPowerText(attack);
            UIManager.Instance.setSkillPowerText(skill);
        }
        
    }

    /// <summary>
    /// Resets a player for a new life, either at game start or, for non-local players, from
    /// killMyself. Order matters: characterType must be set before the sprite and tail calls at the
    /// end, which read selectedColor and TAIL_LENGTH.
    /// </summary>
    public void init() {

        score = 0;
        foodValue = 0;
        eggValue = 0;
        spermValue = 0;

        // The integer overload of Random.Range excludes its maximum, so the starting charge is 20
        // to 59.
        specialPowerValue = UnityEngine.Random.Range(20, 60);
        
        // Expects a child named power_up_aura; its sprite is cleared because the power-up flags
        // below are cleared too.
        power_up_aura_spriteRenderer = _transform.Find("power_up_aura").gameObject.GetComponent<SpriteRenderer>();
        power_up_aura_spriteRenderer.sprite = null;
        
        isInSpecialAttackMode = false;
        isInSpecialLifeMode = false;
        isInSpecialSkillMode = false;
        
        // This runs before characterType is reassigned below, so any GHOST restore inside it
        // follows the type from the previous life.
        if (isMyPlayer) {
            goBackFromSpecialMode();
        }
        
        _transform.position = GameManager.Instance.getARandomEmptyPosition(1,3);
        
        if (!isMyPlayer) {
            characterType = GameManager.Instance.getNextCharacterTypeToGenerate();
        }
        else{
            surviveTime = Stopwatch.StartNew();
            characterType = UIManager.Instance.selectedCharacterType;
        }
        
        // Each branch sets the same fields. life always starts at 5, which makes
        // manageTailLifeStatus show every tail part it tracks.
        if (characterType.Equals(CharacterType.CLUSTER)) {
            attack = 1;
            skill = 2;
            agility = 3;
            life = 5;
            BASE_SPEED = 48;
            MAX_SPEED = 80;
            this.TAIL_LENGTH = 6;
            tailScale = new Vector3(1f, 1f, 1f);

            baseScale = new Vector3(1f, 1f, 1f);
            bigScale = new Vector3(1f, 1f, 1f);
            this.transform.localScale = baseScale;
        }
        else if (characterType.Equals(CharacterType.GHOST)) {
            attack = 3;
            skill = 2;
            agility = 3;
            life = 5;
            BASE_SPEED = 55;
            MAX_SPEED = 90;
            this.TAIL_LENGTH = 6;
            tailScale = new Vector3(1.4f, 1.4f, 1.4f);
            
           
            baseScale = new Vector3(1f, 1f, 1f);
            bigScale = new Vector3(1.6f, 1.6f, 1.6f);
            this.transform.localScale = baseScale;
        }
        else if (characterType.Equals(CharacterType.SCOUT)) {
            attack = 2;
            skill = 4;
            agility = 4;
            life = 5;
            BASE_SPEED = 60;
            MAX_SPEED = 95;
            this.TAIL_LENGTH = 6;
            tailScale = new Vector3(1.4f, 1.4f, 1.4f);
            
            baseScale = new Vector3(0.9f, 0.9f, 0.9f);
            bigScale = new Vector3(1.4f, 1.4f, 1.4f);
            this.transform.localScale = baseScale;
            
            if (isMyPlayer) {
                // Zooms the local camera for SCOUT only; other types leave orthographicSize
                // unchanged.
                Camera.main.orthographicSize = 8f;
            }
        }
        else if (characterType.Equals(CharacterType.SOLDIER)) {
            attack = 3;
            skill = 3;
            agility = 3;
            life = 5;
            BASE_SPEED = 60;
            MAX_SPEED = 95;
            this.TAIL_LENGTH = 6;
            tailScale = new Vector3(1.4f, 1.4f, 1.4f);
            
            baseScale = new Vector3(1f, 1f, 1f);
            bigScale = new Vector3(1.3f, 1.3f, 1.3f);
            this.transform.localScale = baseScale;
        }
        else if (characterType.Equals(CharacterType.TANK)) {
            attack = 4;
            skill = 1;
            agility = 1;
            life = 5;
            BASE_SPEED = 50;
            MAX_SPEED = 90;
            this.TAIL_LENGTH = 6;
            tailScale = new Vector3(1.6f, 1.6f, 1.6f);

            baseScale = new Vector3(1.5f, 1.5f, 1.5f);
            bigScale = new Vector3(2f, 2f, 2f);
            this.transform.localScale = baseScale;
        }

        speed = BASE_SPEED;

        score = 0;
        if (!isMyPlayer) {
            // Non-local players start with a random score of 5 to 24.
            score = UnityEngine.Random.Range(5,25);
        }
        isInEgg = false;



        if (isMyPlayer) {
            UIManager.Instance.setSkillPowerText(specialPowerValue);
            UIManager.Instance.setLifePowerText(life);
            UIManager.Instance.setAttackPowerText(attack);
            UIManager.Instance.setSkillPowerText(skill);
            UIManager.Instance.setScoreText(score);
        }
        
        // setSpriteAccordingToCharacterType sets selectedColor, which addTailParts uses to tint
        // the segments, and manageTailLifeStatus indexes bodyParts, so it must follow
        // addTailParts.
        setSpriteAccordingToCharacterType();

        addTailParts();
        manageTailLifeStatus();

    }

    /// <summary>
    /// Runs only while the game state is STARTED. Its steps run in this order: expire timed
    /// power-ups, update special power, score tail attacks, then check bullets. A bullet hit
    /// returns early, so nothing after it runs that frame.
    /// </summary>
    protected void Update()
    {
        
        
        if (!GameManager.Instance.gameState.Equals(GameState.STARTED)) {
            return;
        }

        if (isMyPlayer) {
            // The camera follows the body with a z offset of -10 so it sits in front of the 2D
            // plane.
            cameraTransform.position = _transform.position + new Vector3(0,0,-10);
            UIManager.Instance.setSpecialPowerText((int)specialPowerValue);
        }

        if (isInSpecialAttackMode && specialAttackStopWatch!=null) {
            var elapsed = specialAttackStopWatch.ElapsedMilliseconds;
            if (elapsed > SPECIAL_MODE_TIME) {
                // When the attack power-up ends, the aura falls back to whichever other power-up
                // is still active, life checked before skill.
                if (isInSpecialLifeMode) {
                    this.power_up_aura_spriteRenderer.sprite = power_up_aura_hayat;
                } else if (isInSpecialSkillMode) {
                    this.power_up_aura_spriteRenderer.sprite = power_up_aura_beceri;
                }
                else {
                    this.power_up_aura_spriteRenderer.sprite = null;
                }

                isInSpecialAttackMode = false;
                specialAttackStopWatch = null;
                // Undoes the enlargement applied when the attack power-up was picked up.
                this.transform.localScale = baseScale;
                // Index 0 is the head, so the tail parts are 1 to TAIL_LENGTH. Each part is shrunk
                // by 2/15 per step, as addTailParts sized it: with tailScale 1.4, part 1 gets 1.4
                // and part 6 gets about 0.733.
                for (int i = 1; i <= TAIL_LENGTH; i++) {
                    bodyParts[i].myTransform.localScale = new Vector3(tailScale.x-(i-1)*2/15f, tailScale.y-(i-1)*2/15f, tailScale.z-(i-1)*2/15f); 
                }
            }
        }

        if (isInSpecialLifeMode && specialLifeStopWatch!=null) {
            var elapsed = specialLifeStopWatch.ElapsedMilliseconds;
            if (elapsed > SPECIAL_MODE_TIME) {
                if (isInSpecialAttackMode) {
                    this.power_up_aura_spriteRenderer.sprite = power_up_aura_saldiri;
                } else if (isInSpecialSkillMode) {
                    this.power_up_aura_spriteRenderer.sprite = power_up_aura_beceri;
                }
                else {
                    this.power_up_aura_spriteRenderer.sprite = null;
                }
                
                // Only the flag and stopwatch change here; the life power-up changes no scale or
                // speed.
                isInSpecialLifeMode = false;
                specialLifeStopWatch = null;
                
            }
        }
        
        if (isInSpecialSkillMode && specialSkillStopWatch!=null) {
            var elapsed = specialSkillStopWatch.ElapsedMilliseconds;
            if (elapsed > SPECIAL_MODE_TIME) {
                
                if (isInSpecialAttackMode) {
                    this.power_up_aura_spriteRenderer.sprite = power_up_aura_saldiri;
                } else if (isInSpecialLifeMode) {
                    this.power_up_aura_spriteRenderer.sprite = power_up_aura_hayat;
                }
                else {
                    this.power_up_aura_spriteRenderer.sprite = null;
                }
                
                // Ends the special mode the skill power-up forced on and leaves the bar at a
                // random 10 to 19.
                goBackFromSpecialMode();
                isInSpecialSkillMode = false;
                specialSkillStopWatch = null;
                specialPowerValue = UnityEngine.Random.Range(10, 20);
                
            }
        }

        // Three cases. While the skill power-up is active, special mode is forced on every frame
        // and the bar is pinned at 100. With special mode off, the bar refills by 0.08 per frame,
        // so from 0 it reaches 100 after 1250 frames. With it on, it drains 0.3 per frame, about
        // 334 frames from 100, and special mode ends at 0. These rates are per frame, not per
        // second.
        if (isInSpecialSkillMode) {
            goToSpecialMode();
            specialPowerValue = 100;
        }
        else if (!isInSpecialMode) {
            if (isInEgg) {
                 speed = IN_EGG_SPEED;    
            }
            else{
                 speed = BASE_SPEED;    
            }
            if (this.specialPowerValue < 100) {
                this.specialPowerValue += 0.08f;
                if (this.specialPowerValue > 100) {
                    this.specialPowerValue = 100;
                }
            }
        }
        else {
            goToSpecialMode();
            if (this.specialPowerValue > 0) {
                this.specialPowerValue -= 0.3f;
                if (this.specialPowerValue < 0) {
                    this.specialPowerValue = 0;    
                }
            }

            if (this.specialPowerValue <= 0) {
                goBackFromSpecialMode();
                isInSpecialMode = false;
                this.specialPowerValue = 0;
            }
        }
        
        
        // A result of 1 or 2 adds a point, and 2 also counts toward spermValue; other results
        // change nothing here.
        var attackResult = GameManager.Instance.attackNearByTails(this);
        if (attackResult==1 || attackResult==2) {
            this.score++;
            UIManager.Instance.setScoreText(score);
            if (attackResult == 2) {
                spermValue++;
            }
        }

        // Bullets are ignored during the life power-up and when GameManager reports that no egg is
        // firing.
        if (!isInSpecialLifeMode && GameManager.Instance.isAnEggFiring()) {

            var nearbyBullets =  new List<List<MapItem>>();
            CollisionMap.Instance.GetNearbyBullets(_transform.position, nearbyBullets, 2);

            if (nearbyBullets.Count >= 1) {

                foreach (var bullets in nearbyBullets) {
                    foreach (var bullet in bullets) {
                        // Bullets fired under this player's own instance ID never hurt it.
                        if (bullet.ownerID != GetInstanceID()) {
                            var offset = (Vector2) _transform.position - (Vector2) bullet.itemTransform.position;
                            var sqrDistance = offset.x * offset.x + offset.y * offset.y;

                            // 1.21 is 1.1 squared, so a bullet hits within 1.1 units of the body
                            // centre; the hit bullet is removed from the map and deals 1, which
                            // decreaseLife halves to 0.5.
                            if (sqrDistance <= 1.21f) {
                                CollisionMap.Instance.removeMapItem(bullet);
                                decreaseLife(1);
                                return;
                            }   
                        }
                        
                    }
                }
                
            } 
        }
    }

    /// <summary>
    /// Physics step: steer toward the joystick, move the tail along the path, then push the body.
    /// The path point added at the end of RepositionBodyParts records the position from before this
    /// step's force.
    /// </summary>
    protected void FixedUpdate()
    {
        if (!GameManager.Instance.gameState.Equals(GameState.STARTED)) {
            return;
        }

        // Every instance reads the shared MoveJoystick.direction.
        direction = MoveJoystick.direction;
        SetPlayerDirection(MoveJoystick.direction);
        SetRotation();

        RepositionBodyParts();

        // The direction is normalized, so the push depends on speed alone; a zero joystick vector
        // normalizes to zero and adds no force.
        _rigidbody.AddForce(direction.normalized * speed);
        nameTxt.transform.position = _transform.position + new Vector3(0,1,0);
        
        // Leaving the square from -5 to 105 on either axis teleports the player to a fresh spawn
        // point.
        if (_transform.position.x >= 105 || _transform.position.y >= 105 || _transform.position.x <= -5 || _transform.position.y <= -5) {
            _transform.position = GameManager.Instance.getARandomEmptyPosition(1,3);
        }

    }

    /// <summary>
    /// Clears targeting on every trigger entry, then handles the tag. All stat pickups and
    /// power-ups are ignored while in an egg, and each of them moves the collected object to a new
    /// random spot.
    /// </summary>
    protected void OnTriggerEnter2D(Collider2D collision)
    {
        targetEngagedStartTime = null;
        lastUnreachedTailPart = null;
        targetGameObject = null;

        var currentLevel = 1;
        if (collision.CompareTag("Life")) {
            if (isInEgg) {
                return;
            }
            this.score++;
            GameManager.Instance.MoveCollectableToRandomPosition(collision.gameObject);

            // The floor of the current stat picks the step size; for example, life 5.5 floors to
            // 5, so a Life pickup adds 0.0625.
            currentLevel = Mathf.FloorToInt(life);
            addCollectableToMe(currentLevel,CollectableType.LIFE);

            if (isMyPlayer) {
                UIManager.Instance.setLifePowerText(life);    
                UIManager.Instance.setScoreText(score);
            }
        }
        else if (collision.CompareTag("Skill")) {
            if (isInEgg) {
                return;
            }
            this.score++;
            GameManager.Instance.MoveCollectableToRandomPosition(collision.gameObject);
            // A Skill pickup also adds 5 to the special power bar, capped at 100.
            this.specialPowerValue += 5;
            if (this.specialPowerValue >= 100) {
                this.specialPowerValue = 100;
            }

            currentLevel = Mathf.FloorToInt(skill);
            addCollectableToMe(currentLevel,CollectableType.SKILL);

            if (isMyPlayer) {
                UIManager.Instance.setSkillPowerText(skill);
                UIManager.Instance.setScoreText(score);
            }
        }
        else if (collision.CompareTag("Attack")) {
            if (isInEgg) {
                return;
            }
            this.score++;
            GameManager.Instance.MoveCollectableToRandomPosition(collision.gameObject);

            currentLevel = Mathf.FloorToInt(attack);
            addCollectableToMe(currentLevel,CollectableType.ATTACK);

            if (isMyPlayer) {
                UIManager.Instance.setAttackPowerText(attack);
                UIManager.Instance.setScoreText(score);
            }
        }
        else if (collision.CompareTag("Egg")) {
            if (isInEgg) {
                return;
            }

            var egg = collision.gameObject.GetComponent<Egg>();
            // An egg whose eggState equals 2 is not entered. Otherwise the egg is told a player is
            // entering, and speed drops to IN_EGG_SPEED until Update or a mode change sets it
            // again.
            if (egg.eggState.Equals(2)) {
                isInEgg = false;
                return;
            }
            else {
                egg.aPlayerEnteringEgg();
                isInEgg = true;
                speed = IN_EGG_SPEED;
            }
        }
        else if (collision.CompareTag("Core")) {
            // Core counts only while the player is in an egg. The Egg component sits on the core's
            // parent, and claiming it gives 80 points, hands the egg to this player and ends the
            // in-egg state.
            if (isInEgg) {
                                var egg = collision.gameObject.transform.parent.gameObject.GetComponent<Egg>();
                                if (egg.eggState.Equals(2)) {
                                    isInEgg = false;
                                    return;
                                }
                                else {
                                    this.score += 80;
                                    if (isMyPlayer) {
                                        UIManager.Instance.setAttackPowerText(attack);
                                        UIManager.Instance.setScoreText(score);
                                    }
                                    
                                    egg.AssignToPlayer(this);
                                    eggValue++;
                                    isInEgg = false;
                            
                                }
            }
        }
        else if (collision.CompareTag("LifePowerup")) {
            if (isInEgg) {
                return;
            }
            this.score++;
            foodValue ++;
            if (isMyPlayer) {
                UIManager.Instance.setScoreText(score);   
            }
            
            power_up_aura_spriteRenderer.sprite = power_up_aura_hayat;
            
            GameManager.Instance.MoveCollectableToRandomPosition(collision.gameObject);
            // While this flag is on, isAttackable returns false and Update skips the bullet check.
            isInSpecialLifeMode = true;
            specialLifeStopWatch = Stopwatch.StartNew();
        }
        else if (collision.CompareTag("AttackPowerup")) {
            if (isInEgg) {
                return;
            }
            this.score++;
            foodValue ++;
            if (isMyPlayer) {
                UIManager.Instance.setScoreText(score);    
            }
            
            power_up_aura_spriteRenderer.sprite = power_up_aura_saldiri;
            
            GameManager.Instance.MoveCollectableToRandomPosition(collision.gameObject);
            isInSpecialAttackMode = true;
            specialAttackStopWatch = Stopwatch.StartNew();
            
            // Enlarges the body and every tail part; RepositionBodyParts also widens the segment
            // spacing to 0.45 while this mode is on.
            this.transform.localScale = bigScale;
            for (int i = 1; i <= TAIL_LENGTH; i++) {
                // Tail parts grow by the same amount as the body (bigScale minus baseScale). For
                // TANK, part 1 becomes 2 - 1.5 + 1.6 = 2.1.
                bodyParts[i].myTransform.localScale = new Vector3(bigScale.x-baseScale.x+tailScale.x-(i-1)*2/15f, bigScale.y-baseScale.y+tailScale.y-(i-1)*2/15f, bigScale.z-baseScale.z+tailScale.z-(i-1)*2/15f); 
            }
        }
        else if (collision.CompareTag("SkillPowerup")) {
            if (isInEgg) {
                return;
            }
            this.score++;
            foodValue ++;
            if (isMyPlayer) {
                UIManager.Instance.setScoreText(score);    
            }
            
            power_up_aura_spriteRenderer.sprite = power_up_aura_beceri;
            
            GameManager.Instance.MoveCollectableToRandomPosition(collision.gameObject);
            // Update sees this flag on the next frame and forces special mode on for the
            // power-up's duration.
            isInSpecialSkillMode = true;
            specialSkillStopWatch = Stopwatch.StartNew();
        }
    }
    
    /// <summary>
    /// Leaving either an Egg or its Core ends the in-egg state and clears targeting, but only the
    /// Egg is told the player is leaving.
    /// </summary>
    protected void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.CompareTag("Core")||collision.CompareTag("Egg")) {
            if (collision.CompareTag("Egg")) {
                var egg = collision.gameObject.GetComponent<Egg>();
                if (egg != null) {
                    egg.aPlayerLeavingTheEgg();
                }
            }
            isInEgg = false;
            targetEngagedStartTime = null;
            lastUnreachedTailPart = null;
            targetGameObject = null;
        }
    }
    
    /// <summary>
    /// Turns a pickup into a stat increase that shrinks as the stat grows. About one whole level
    /// takes 4 pickups at level 0 or 1, 6 at level 2 (6 × 0.167 = 1.002), 9 at level 3 (9 × 0.1112
    /// = 1.0008) and 16 above that (16 × 0.0625 = 1). It also increments foodValue, on top of the
    /// score the caller added.
    /// </summary>
    private void addCollectableToMe(int targetCurrentLevel, CollectableType collectableType) {
        foodValue++;
        float NORMALIZATION_VALUE = 0.25f;
        if (targetCurrentLevel == 0 || targetCurrentLevel == 1) {
            NORMALIZATION_VALUE = 0.25f;
        }
        else if (targetCurrentLevel == 2) {
            NORMALIZATION_VALUE = 0.167f;
        }
        else if (targetCurrentLevel == 3) {
            NORMALIZATION_VALUE = 0.1112f;
        }
        else {
            NORMALIZATION_VALUE = 0.0625f;
        }
        
        

        switch (collectableType) {
            case CollectableType.ATTACK:
                attack = attack + NORMALIZATION_VALUE;
                break;
            case CollectableType.LIFE:
                life = life + NORMALIZATION_VALUE;
                // Life changes which tail parts are visible, so the tail is refreshed right after.
                manageTailLifeStatus();
                break;
            case CollectableType.SKILL:
                skill = skill + NORMALIZATION_VALUE;
                break;
        }
    }

    /// <summary>
    /// Halves the incoming value before subtracting, so from 5 life it takes ten bullet hits of 1
    /// to reach 0. It returns true only when this call killed the player, with life clamped to 0.
    /// </summary>
    public bool decreaseLife(float attackValue) {
        attackValue = attackValue * 0.5f; 
        life = life- attackValue;
        
        if (isMyPlayer) {
            UIManager.Instance.setLifePowerText(life);    
        }

        manageTailLifeStatus();
        
        if (life <= 0) {
            life = 0;
            killMyself();
            return true;
        }

        return false;
    }

    /// <summary>
    /// The local player is parked out of view and the game returns to READY with the end panel
    /// filled in; any other player is re-initialised on the spot.
    /// </summary>
    private void killMyself() {
        if (isMyPlayer) {
            _transform.position = new Vector3(Single.MaxValue,Single.MaxValue,0);
            GameManager.Instance.gameState = GameState.READY;
            UIManager.Instance.SetInGamePanel(false);
            var rank = GameManager.Instance.leaderBoard.playerBestRank;
            // A best rank equal to AI_COUNT + 1 is replaced with a random 20 to 79 before being
            // shown.
            if (rank == GameManager.Instance.AI_COUNT + 1) {
                rank = (UnityEngine.Random.Range(20, 80));
            }
            
            if (score > Items.bestScore) {
                Items.bestScore = score;
            }
            
            // Survival time is shown as whole seconds, using integer division of the milliseconds.
            UIManager.Instance.FillEndPanel(characterType.ToString(), (surviveTime.ElapsedMilliseconds/1000).ToString(), rank.ToString(), foodValue.ToString(), eggValue.ToString(), spermValue.ToString(), score.ToString(), Items.bestScore.ToString());
            
        }
        else {
            init();
        }
    }

    /// <summary>
    /// Unity's overloaded == reports a destroyed object as null while the C# reference is still
    /// set, so this is true only for an object that has been destroyed but is still referenced.
    /// </summary>
    public bool IsDestroyed(GameObject gameObject)
    {
        return gameObject == null && !ReferenceEquals(gameObject, null);
    }

    /// <summary>
    /// Deactivates all five animations and then enables only the one for the current type. It also
    /// sets selectedColor, which addTailParts uses for segment tints.
    /// </summary>
    private void setSpriteAccordingToCharacterType() {
        this.clusterSpriteAnim.SetActive(false);
        this.ghostSpriteAnim.SetActive(false);
        this.scoutSpriteAnim.SetActive(false);
        this.soldierSpriteAnim.SetActive(false);
        this.tankSpriteAnim.SetActive(false);

        if (characterType.Equals(CharacterType.CLUSTER)) {
            this.gameObject.GetComponent<SpriteRenderer>().sprite = clusterSprite;
            this.clusterSpriteAnim.SetActive(true);
            this.selectedAnim = this.clusterSpriteAnim;
            this.selectedColor = colorCluster;
        }
        else if (characterType.Equals(CharacterType.GHOST)) {
            this.gameObject.GetComponent<SpriteRenderer>().sprite = ghostSprite;
            this.ghostSpriteAnim.SetActive(true);
            this.selectedAnim = this.ghostSpriteAnim;
            this.selectedColor = colorGhost;
        } 
        else if (characterType.Equals(CharacterType.SCOUT)) {
            this.gameObject.GetComponent<SpriteRenderer>().sprite = scoutSprite;
            this.scoutSpriteAnim.SetActive(true);
            this.selectedAnim = this.scoutSpriteAnim;
            this.selectedColor = colorScout;
        }
        else if (characterType.Equals(CharacterType.SOLDIER)) {
            this.gameObject.GetComponent<SpriteRenderer>().sprite = soldierSprite;
            this.soldierSpriteAnim.SetActive(true);
            this.selectedAnim = this.soldierSpriteAnim;
            this.selectedColor = colorSoldier;
        }
        else if (characterType.Equals(CharacterType.TANK)) {
            this.gameObject.GetComponent<SpriteRenderer>().sprite = tankSprite;
            this.tankSpriteAnim.SetActive(true);
            this.selectedAnim = this.tankSpriteAnim;
            this.selectedColor = colorTank;
        }
    }

    /// <summary>
    /// Shows one tracked tail part per whole point of life, counting from TAIL_LENGTH-4 toward the
    /// end. With TAIL_LENGTH 6 and life 3.5, parts 2 to 4 are shown and 5 and 6 are hidden; at life
    /// below 1 all five are hidden.
    /// </summary>
    private void manageTailLifeStatus() {
        if (this.life >= 5) {
            bodyParts[TAIL_LENGTH-4].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH-3].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH-2].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH-1].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH+0].spriteRenderer.enabled = true;
        }
        else if(this.life >= 4) {
            bodyParts[TAIL_LENGTH-4].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH-3].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH-2].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH-1].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH+0].spriteRenderer.enabled = false;
        }
        else if (this.life >= 3) {
            bodyParts[TAIL_LENGTH-4].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH-3].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH-2].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH-1].spriteRenderer.enabled = false;
            bodyParts[TAIL_LENGTH+0].spriteRenderer.enabled = false;
        }
        else if (this.life >= 2) {
            bodyParts[TAIL_LENGTH-4].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH-3].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH-2].spriteRenderer.enabled = false;
            bodyParts[TAIL_LENGTH-1].spriteRenderer.enabled = false;
            bodyParts[TAIL_LENGTH+0].spriteRenderer.enabled = false;
        }
        else if (this.life >= 1) {
            bodyParts[TAIL_LENGTH-4].spriteRenderer.enabled = true;
            bodyParts[TAIL_LENGTH-3].spriteRenderer.enabled = false;
            bodyParts[TAIL_LENGTH-2].spriteRenderer.enabled = false;
            bodyParts[TAIL_LENGTH-1].spriteRenderer.enabled = false;
            bodyParts[TAIL_LENGTH+0].spriteRenderer.enabled = false;
        }
        else {
            bodyParts[TAIL_LENGTH-4].spriteRenderer.enabled = false;
            bodyParts[TAIL_LENGTH-3].spriteRenderer.enabled = false;
            bodyParts[TAIL_LENGTH-2].spriteRenderer.enabled = false;
            bodyParts[TAIL_LENGTH-1].spriteRenderer.enabled = false;
            bodyParts[TAIL_LENGTH+0].spriteRenderer.enabled = false;
        }
    }
    #region basic-implementation
    public void SetPlayerDirection(Vector3 dir)
    {
        // Atan2 returns -180 to 180 degrees and gives 0 for a zero vector, so with no joystick
        // input the body turns to face +x.
        TargetForward = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
    }

    
    // Rotates the player body
    protected void SetRotation()
    {
        // TargetForward is normalized before the comparison because it can be negative while
        // ForwardAngle is kept in [0, 360).
        if (ForwardAngle != mod(TargetForward, 360))
        {
            float delta = Mathf.DeltaAngle(ForwardAngle, TargetForward);
            // Turns by at most TurnRate × deltaTime, 13 degrees at a 0.02 s physics step. From 350
            // toward -170 the shortest delta is -160, so one step moves to 337.
            float clampedDelta = Mathf.Min(Mathf.Abs(delta), TurnRate * Time.deltaTime) * Mathf.Sign(delta);
            ForwardAngle += clampedDelta;
            ForwardAngle = mod(ForwardAngle, 360);
        }
        _transform.eulerAngles = new Vector3(0,0,ForwardAngle);
    }

    // Helper function to calculate the remainder of a division. It is better than the % operator because it deals well with negative ranges.
    protected float mod(float a, float b)
    {
        // For example, mod(-90, 360) = -90 - 360 × floor(-0.25) = 270.
        return a - b * Mathf.Floor(a / b);
    }
    #endregion
    #region Tail-Implementation
    //Called when snake is created
    public void addTailParts()
    {
        //if snake resumes
        if (bodyParts != null)
        {
            // Reuses the existing segments, retinting them for the current type and restoring the
            // graded scale; it expects indices 1 to TAIL_LENGTH to exist.
            for (int i = 1; i <= TAIL_LENGTH; i++) {
                GameObject tail = bodyParts[i].gameObject;
                SpriteRenderer spriteRenderer = tail.transform.GetChild(0).GetComponent<SpriteRenderer>();
                spriteRenderer.color = this.selectedColor;
                tail.transform.localScale = new Vector3(tailScale.x-(i-1)*2/15f, tailScale.y-(i-1)*2/15f, tailScale.z-(i-1)*2/15f);            
            }
        }
        //if it is first time to create a snake
        else
        {
            currentPath = new Path();

            bodyParts = new List<TailPart>();
            Vector2 lastPosition = transform.position;

            TailPart headPart = new TailPart();

            headPart.myTransform = transform;
            headPart.Position = transform.position;
            headPart.spriteRenderer = transform.GetComponent<SpriteRenderer>();
            head = headPart;

            bodyParts.Add(head);

            // Segment i + 1 gets tailScale minus i × 2/15. All segments start at the current
            // position, and one path point is recorded per segment so RepositionBodyParts has
            // points to walk on its first call.
            for (int i = 0; i <= TAIL_LENGTH-1; i++)
            {
                var bodyPart = new TailPart();
                var bodyGameObject = Instantiate(bodyPrefab, lastPosition, Quaternion.identity);
                SpriteRenderer spriteRenderer = bodyGameObject.transform.GetChild(0).GetComponent<SpriteRenderer>();
                spriteRenderer.color = this.selectedColor;
                bodyGameObject.transform.localScale = new Vector3(tailScale.x-i*2/15f, tailScale.y-i*2/15f, tailScale.z-i*2/15f);
               
                bodyPart.player = this;
                bodyPart.gameObject = bodyGameObject;
                bodyPart.myTransform = bodyGameObject.transform;
                bodyPart.Position = bodyGameObject.transform.position;
                bodyPart.spriteRenderer = bodyGameObject.transform.GetComponent<SpriteRenderer>();
                
                bodyParts.Add(bodyPart);

                currentPath.addPointToHead(transform.position);
            }
            RepositionBodyParts();
        }
    }

    public Point getHead()
    {
        return currentPath.head;
    }

    /// <summary>
    /// Places each segment a fixed distance behind the one before it, measured along the recorded
    /// path rather than in a straight line. The spacing is 0.33, or 0.45 during the attack power-up
    /// to suit the larger parts. Each call ends by appending the head's position, so the path gains
    /// one point per physics step.
    /// </summary>
    public void RepositionBodyParts()
    {
        float snakeDistance = 0.33f;

        if (this.isInSpecialAttackMode) {
            snakeDistance = 0.45f;
        }
        else if(!this.isInSpecialAttackMode) {
            snakeDistance = 0.33f;
        }
        
        Point currentPoint = getHead();
        //Pulling Algorithm

        Vector2 lastSeg = Vector2.zero;

        int numSegs = bodyParts.Count;
        bool reachedEnd = false;
        for (int i = 0; i < numSegs; i++)
        {
            bool beyondhead = false;

            if (i == 0)
            {
                // If the newest path point is closer to the head than one spacing, the walk starts
                // from the next older point.
                if ((head.Position - currentPoint.position).sqrMagnitude < snakeDistance * snakeDistance)
                {
                    if (currentPoint.nextPoint != null)
                    {
                        currentPoint = currentPoint.nextPoint;
                    }
                }
            }
            else //for body
            {

                var remainingDist = snakeDistance;
                Vector2 dist = currentPoint.position - lastSeg;

                // Consumes path points until the next gap is longer than the remaining distance.
                // beyondhead records that at least one point was consumed, so the segment is then
                // placed along the direction from the last consumed point instead of from the
                // previous segment.
                while (dist.sqrMagnitude < remainingDist * remainingDist)
                {
                    beyondhead = true;
                    remainingDist -= dist.magnitude;

                    bodyParts[i].Position = currentPoint.position;

                    if (currentPoint.nextPoint == null)
                    {
                        // reachedEnd is declared outside the loop, so once the path runs out, this
                        // segment and every later one are placed on the previous segment's
                        // position.
                        reachedEnd = true;
                        break;
                    }
                    else
                    {
                        currentPoint = currentPoint.nextPoint;
                        dist = currentPoint.position - bodyParts[i].Position;
                    }
                }

                if (!reachedEnd)
                {
                    if (beyondhead)
                    {

                        bodyParts[i].Position = bodyParts[i].Position + dist.normalized * remainingDist;
                    }
                    else
                    {
                        bodyParts[i].Position = lastSeg + (dist.normalized * remainingDist);
                    }
                }
                else
                {
                    bodyParts[i].Position = lastSeg;
                }

                bodyParts[i].myTransform.position = bodyParts[i].Position;
            }
            if (i == numSegs - 1)
            {

                // The point where the walk stopped for the last segment is passed to
                // currentPath.deletePoint.
                currentPath.deletePoint(currentPoint);
            }

            lastSeg = bodyParts[i].Position;
        }


        // The head is updated after the walk, so the segments follow the path as it stood before
        // this step's movement.
        head.Position = transform.position;
        currentPath.addPointToHead(head.Position);
    }

    #endregion
    
    /// <summary>
    /// A player cannot be hit during the life power-up, while it is the local player and the game
    /// is not STARTED, while it is a GHOST in special mode or the skill power-up, or within 500 ms
    /// of lastHitDateTime. A default lastHitDateTime is far in the past, so it does not block hits.
    /// </summary>
    public bool isAttackable() {
        if (isInSpecialLifeMode) {
            return false;
        }

        if (isMyPlayer && !GameManager.Instance.gameState.Equals(GameState.STARTED)) {
            return false;
        }

        if (characterType.Equals(CharacterType.GHOST)) {
            if (isInSpecialMode || isInSpecialSkillMode) {
                return false;
            }
        }

        if (((System.DateTime.Now - lastHitDateTime).TotalMilliseconds) < 500) {
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// Update calls this every frame while special mode or the skill power-up is active, so every
    /// step here must be safe to repeat.
    /// </summary>
    public void goToSpecialMode() {
        if (isMyPlayer) {
            specialPowerButtonImage.color = new Color(255, 0, 0);    
        }
        isInSpecialMode = true;
        if (isInEgg) {
            speed = this.IN_EGG_MAX_SPEED;    
        }
        else {
            speed = MAX_SPEED;    
        }

        // A GHOST's CircleCollider2D becomes a trigger, so it passes through solid colliders while
        // still getting trigger events. The local player sees itself at 0.2 alpha, while other
        // ghosts hide their name, aura, body, animation and tail entirely.
        if (characterType.Equals(CharacterType.GHOST)) {
            Color newColor = new Color(1f,1f,1f, 0.2f);

            this.gameObject.GetComponent<CircleCollider2D>().isTrigger = true;
            if (isMyPlayer) {
                spriteRenderer.color= newColor;
                foreach (TailPart bp in bodyParts) {
                    if (bp.gameObject != null && bp.spriteRenderer != null) {
                        bp.spriteRenderer.color = newColor;
                        // Each tail part is expected to have a child named life.
                        bp.myTransform.Find("life").gameObject.GetComponent<SpriteRenderer>().color = newColor;
                    }
                }
            }
            else {
                nameTxt.gameObject.SetActive(false);
                power_up_aura_spriteRenderer.enabled = false;
                spriteRenderer.enabled=false;
                selectedAnim.SetActive(false);
                foreach (TailPart bp in bodyParts) {
                    if (bp.gameObject != null && bp.spriteRenderer != null) {
                        bp.spriteRenderer.enabled= false;
                        bp.myTransform.Find("life").gameObject.GetComponent<SpriteRenderer>().enabled=false;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Reverses goToSpecialMode: speed returns to the base or in-egg value, and a GHOST's collider
    /// goes back to solid. Its sprites are shown again or reset to full opacity, with a fixed tint
    /// on each part's life child.
    /// </summary>
    public void goBackFromSpecialMode() {
        if (isMyPlayer) {
            specialPowerButtonImage.color = new Color(255, 255, 255);    
        }

        isInSpecialMode = false;
        if (isInEgg) {
            speed = IN_EGG_SPEED;    
        }
        else {
            speed = BASE_SPEED;    
        }

        if (characterType.Equals(CharacterType.GHOST)) {

            this.gameObject.GetComponent<CircleCollider2D>().isTrigger = false;
            if (isMyPlayer) {
                spriteRenderer.color = new Color(1f,1f,1f, 1f);
                foreach (TailPart bp in bodyParts) {
                    // Here the SpriteRenderer is fetched from the part's GameObject rather than
                    // the cached spriteRenderer field used in goToSpecialMode.
                    if (bp.gameObject != null && bp.gameObject.GetComponent<SpriteRenderer>() != null) {
                        bp.gameObject.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f, 1f);
                        bp.myTransform.Find("life").gameObject.GetComponent<SpriteRenderer>().color = new Color(243f/255,90f/255,1,1);    
                    }
                }
            }
            else {
                nameTxt.gameObject.SetActive(true);
                power_up_aura_spriteRenderer.enabled = true;
                spriteRenderer.enabled=true;
                selectedAnim.SetActive(true);
                foreach (TailPart bp in bodyParts) {
                    if (bp.gameObject != null && bp.gameObject.GetComponent<SpriteRenderer>() != null) {
                        bp.gameObject.GetComponent<SpriteRenderer>().enabled = true;
                        bp.myTransform.Find("life").gameObject.GetComponent<SpriteRenderer>().enabled=true;
                    }
                }
            }
        }
    }

    public int GetScore() {
        return score;
    }

    public bool IsMyPlayer()
    {
        return isMyPlayer;
    }
}
