/*
 * Turns game requests, given as enum values, into parameters on a Mecanim Animator.
 * SetAnimationState handles walking, sitting, talking, phone calls and one-shot emotions, and
 * SetExpresionState handles facial expressions; both write to the same Animator. Update re-rolls
 * idle and blink variants on a timer. OnEnable and SetInitialState can start the avatar seated,
 * hiding effects through the FxHider on the same GameObject.
 */
using UnityEngine;
using System;

public class CharacterAnimatorMecanim : MonoBehaviour
{

    private const float CalculateRandomNumberPeriod = 1.5f;
    private int IdleRand = 0;
    private int BlinkRand = 0;
    private AnimationStateMachine State = AnimationStateMachine.IDLE;
    /// <summary>
    /// Counts down toward the next re-roll in Update and starts full, so the first roll comes after
    /// about 1.5 seconds.
    /// </summary>
    private float TimeCount = CalculateRandomNumberPeriod;

    /// <summary>
    /// When set, OnEnable starts the avatar seated.
    /// </summary>
    public bool InitialPositionSit = false;

    /// <summary>
    /// Must be assigned before any method here runs, since every path reads or writes its
    /// parameters.
    /// </summary>
    public Animator StateMachine;

    private InitialState InitialStateMachine = new InitialState();

    #region MonoBehavoiurMethods
    //
    // method    : Awake
    // 
    // objective : Method called when the object/prefab is built
    // 
    // param     :
    //
    // return    : void
    //
    void Awake()
    {
    }

    //
    // method    : Start
    // 
    // objective : Method called to start the process
    // 
    // param     :
    //
    // return    : void
    //
    void Start()
    {
    }

    /*--------------------------------------------------------------------------------
     * AnimatorStates
    --------------------------------------------------------------------------------*/
    //
    // method    :SetExpresionState
    // 
    // objective : to change animation states
    // 
    // param     : ExpresionStatemachine exst - State of the machine
    //
    // return    : void
    //
    public void SetExpresionState(ExpresionsStatemachine exst, bool isOnFire=false)
    {
        // Walking is cleared first so the expression is not played while the walk flag is on.
        StateMachine.SetBool("Walk", false);

        // The enum's integer value becomes the ExpresionOp parameter, so enum order must match
        // what the Animator expects.
        int exop = (int)exst;
        StateMachine.SetInteger("ExpresionOp", exop);
        StateMachine.SetTrigger("ExpresionTrigger");        
        StateMachine.SetBool("OnFire", isOnFire);
    }

    public void SetAnimationState(AnimationStateMachineMec st)
    {
        switch (st)
        {
            case AnimationStateMachineMec.WALK:
                StateMachine.SetBool("SitDown",false);
                StateMachine.SetBool("Walk", true);
                // GetComponent gives null when no FxHider is on this GameObject, so the WALK,
                // SIT_DOWN and SIT_UP cases need one.
                this.GetComponent<FxHider>().VisibleFx(true);
                break;
            // Only the walk flag changes here; effect visibility stays as it was.
            case AnimationStateMachineMec.STOP_WALKING:
                StateMachine.SetBool("Walk", false);
                break;
            // Effects are hidden while seated and shown again on SIT_UP or WALK.
            case AnimationStateMachineMec.SIT_DOWN:
                StateMachine.SetBool("SitDown", true);
                StateMachine.SetBool("Walk", false);
                this.GetComponent<FxHider>().VisibleFx(false);
                break;
            case AnimationStateMachineMec.SIT_UP:
                StateMachine.SetBool("SitDown", false);
                this.GetComponent<FxHider>().VisibleFx(true);
                break;
            // The Talk and PhoneCall flags also stop Update from picking non-zero idle variants.
            case AnimationStateMachineMec.TALK_START:
                StateMachine.SetBool("Talk", true);                
                break;
            case AnimationStateMachineMec.TALK_STOP:
                StateMachine.SetBool("Talk", false);
                break;
            case AnimationStateMachineMec.PHONE_START:
                StateMachine.SetBool("PhoneCall", true);
                break;
            case AnimationStateMachineMec.PHONE_STOP:
                StateMachine.SetBool("PhoneCall", false);
                break;
            // Emotions are triggers, so each call fires one transition rather than holding a
            // state.
            case AnimationStateMachineMec.ANGRY:
                StateMachine.SetTrigger("Angry");
                break;
            case AnimationStateMachineMec.CONFUSION:
                StateMachine.SetTrigger("Confusion");
                break;
            case AnimationStateMachineMec.LAUGH:
                StateMachine.SetTrigger("Laugh");
                break;
            case AnimationStateMachineMec.FREAK_OUT:
                StateMachine.SetTrigger("FreakOut");
                break;
            case AnimationStateMachineMec.SAD:
                StateMachine.SetTrigger("Sad");
                break;
            case AnimationStateMachineMec.SLEEP:
                StateMachine.SetTrigger("Sleep");
                break;
            case AnimationStateMachineMec.LOVE:
                StateMachine.SetTrigger("Love");
                break;
            case AnimationStateMachineMec.MALICE:
                StateMachine.SetTrigger("Malice");
                break;
            case AnimationStateMachineMec.SURPRISE:
                StateMachine.SetTrigger("Surprise");
                break;
            case AnimationStateMachineMec.SHAME:
                StateMachine.SetTrigger("Shame");
                break;
            // Values with no case leave the Animator unchanged.
            default:
                break;
        }        
    }

    //
    // Method    : Update
    // 
    // Objective : Update de state
    // 
    // Param     :
    //
    // Return    : void
    //
    void Update()
    {
        // The timer is reset before the subtraction below, so after a roll the next frame sees 1.5
        // minus that frame's delta.
        if (TimeCount < 0)
        {
            TimeCount = CalculateRandomNumberPeriod;
            // While talking or on the phone, IdleRand is forced to 0, which keeps the base idle.
            if (!StateMachine.GetBool("Talk") && !StateMachine.GetBool("PhoneCall")) 
            {
                // The integer Range excludes its upper bound, so this gives 0, 1 or 2.
                IdleRand = UnityEngine.Random.Range(0, 3);
                StateMachine.SetInteger("IdleRand", IdleRand);
            }
            else
            {
                IdleRand = 0;
                StateMachine.SetInteger("IdleRand", IdleRand);
            }

            // Blinking is rolled on each cycle regardless of talking; this gives 0 or 1.
            BlinkRand = UnityEngine.Random.Range(0, 2);
            StateMachine.SetInteger("BlinkRand", BlinkRand);
        }
        TimeCount -= Time.deltaTime;
    }
    
    /// <summary>
    /// Runs on each enable, not only the first, so re-enabling a seated avatar sets the sit pose
    /// again.
    /// </summary>
    public void OnEnable()
    {
        if (InitialPositionSit)
        {
            StateMachine.SetInteger("InitialPosition",1);
            StateMachine.SetBool("SitDown", true);
            this.GetComponent<FxHider>().VisibleFx(false);
        }
        // The Gender flag is set to true on each enable.
        StateMachine.SetBool("Gender", true);
    }

    // method: SetInitialState
    // Here we set the initial state for the avatar
    public void SetInitialState(int initst = 0, bool startinmediate = false)
    {

        // Passing 0 keeps the stored state, which starts as the enum's zero value.
        if (initst != 0)
        {
            InitialStateMachine = (InitialState)initst;
            Debug.Log("CAMBIAMOS EL INITIAL STATE");
        }

        // Without startinmediate the state is only stored, and nothing here applies it later.
        if(startinmediate)
        {
            switch (InitialStateMachine)
            {
                // Only SIT changes the Animator. Other states fall to default and do nothing.
                case InitialState.SIT:
                    StateMachine.SetBool("SitDown", true);
                    StateMachine.SetInteger("InitialPosition", 1);
                    this.GetComponent<FxHider>().VisibleFx(false);
                    break;
                default:
                    break;
            }
    }
    }
    #endregion
}
