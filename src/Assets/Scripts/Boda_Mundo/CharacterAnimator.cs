/*
 * Drives a Spine SkeletonAnimation from a small state machine held in State. Callers change state
 * through SetAnimationState. Each frame, Update writes the clip name and loop flag for the current
 * state. The Complete callback from the Spine AnimationState moves between states or picks the
 * next idle clip. Some chains run on their own: phone start leads into the phone loop, sitting
 * down leads into seated idles, and phone end returns to standing idle. LastIdle is shared by the
 * standing and seated idle pickers to alternate clips. Start has to run first, since it registers
 * the callbacks and picks the first idle.
 */
using UnityEngine;
using Spine;

public class CharacterAnimator : MonoBehaviour
{
    //Inspector attributes
    public SkeletonAnimation Animation;
    /// <summary>
    /// State is read by Update and by the completion handler. PrevState holds the value from before
    /// the last SetAnimationState call. NextState is where DEFAULT goes when its clip completes.
    /// </summary>
    private AnimationStateMachine State = AnimationStateMachine.IDLE;
    private AnimationStateMachine PrevState = AnimationStateMachine.IDLE;
    private AnimationStateMachine NextState = AnimationStateMachine.IDLE;

    // Strings of the animations on spine    
    private static string BLINK = "Blink";
    private static string DANCE_01 = "Dance_01";
    private static string DANCE_02 = "Dance_02";
    private static string GREET = "Greet";
    private static string IDLE_01 = "Idle_01";
    private static string IDLE_02 = "Idle_02";
    private static string IDLE_SIT_00 = "Idle_Sit_00";
    private static string IDLE_SIT_01 = "Idle_Sit_01";
    private static string IDLE_SIT_02 = "Idle_Sit_02";
    private static string PHONE_END = "Phone_End";
    private static string PHONE_LONG = "Phone_Long";
    private static string PHONE_SHORT = "Phone_Short";
    private static string PHONE_START = "Phone_Star";
    private static string SIT_DOWN = "Sit_Down";
    private static string SIT_UP = "Sit_Up";
    private static string TALK_LONG = "Talk_Long";
    private static string TALK_SHORT = "Talk_Short";
    private static string WALK = "Walk";

	Spine.AnimationState previousAnimationState;

    /// <summary>
    /// Seconds left before a seated idle changes clip on the timer path; reset to WaitConstant each
    /// time a seated clip is chosen.
    /// </summary>
    private float WaitTime = 2.3f;
    private float WaitConstant = 2.3f;

    bool ChangeAnimation = false;

    /// <summary>
    /// Last idle variant chosen. It is 0 after the standing picker plays the seated pose or after a
    /// stop. It is 1 or 2 for Idle_01/Idle_02 when standing, and it acts as the toggle between the
    /// two seated clips.
    /// </summary>
    private int LastIdle = 1;

    bool WaitForAnimationEnd = false;

    string Animationnamestring;
    
    // Use this for initialization
    private void Start()
    {
        // Handlers are attached after Reset so they sit on the state object Reset leaves in place;
        // the first idle clip is then picked at once.
        Animation.Reset();

        Animation.state.End += OnAnimationEnded;
        Animation.state.Complete += OnAnimationCompleted;
        Animation.state.Start += OnAnimationStarted;
        Animation.state.Event += this.OnEventStarted;

        AnimationCompletedIdle();
      
    }

    public void SetAnimationState(AnimationStateMachine st, bool clear = false)
    {
        // PrevState is captured before any branch, so the WALK check below compares against the
        // state as it was on entry.
        PrevState = State;

        if (st == AnimationStateMachine.STOP_WALKING)
        {
            Animation.state.ClearTracks();
            Animation.skeleton.SetBonesToSetupPose();
            // LastIdle 0 makes the next idle pick a random Idle_01 or Idle_02 rather than the
            // seated pose.
            LastIdle = 0;
            State = AnimationStateMachine.IDLE;
            AnimationCompletedIdle();
        }
        else if (st == AnimationStateMachine.WALK)
        {
            // Repeated WALK requests leave the tracks alone, so a walk cycle already playing is
            // not restarted.
            if (PrevState != AnimationStateMachine.WALK)
            {
                Animation.state.ClearTracks();
                Animation.skeleton.SetBonesToSetupPose();
                State = st;
            }
        }
        else
        {
            // Only the track clear depends on clear; State is assigned in either case.
            if (clear)
                Animation.state.ClearTracks();
                State = st;
        }       
    }   

    //--------------------------------------------
    public void OnAnimationCompleted(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        string previousAnimationName = state.GetCurrent(trackIndex).Animation.Name;

        // Dispatch goes by the current State, not by which clip finished, so a state change made
        // before a clip ends decides what happens when it completes.
        switch (State)
        {
            case AnimationStateMachine.IDLE:
                AnimationCompletedIdle();
                break;
            case AnimationStateMachine.WALK:
                AnimationCompletedWalk();
                break;
            case AnimationStateMachine.GREET:
                AnimationCompletedGreet();
                break;
            case AnimationStateMachine.DANCE:
                AnimationCompletedDance();
                break;
            case AnimationStateMachine.DEFAULT:
                AnimationCompletedDefault();
                break;
            case AnimationStateMachine.IDLE_SIT:
                AnimationCompletedIdleSit();
                break;
            case AnimationStateMachine.PHONECALL_START:
                AnimationCompletedPhoneStart();
                break;
            case AnimationStateMachine.PHONECALL_LOOP:
                AnimationCompletedPhoneLoop();
                break;
            case AnimationStateMachine.PHONECALL_STOP:
                AnimationCompletedPhoneStop();
                break;
            case AnimationStateMachine.SPEECH_START:
                AnimationCompletedSpeechSit();
                break;
            case AnimationStateMachine.SPEECH_STOP:
                break;
            case AnimationStateMachine.SIT_DOWN:
                AnimationCompletedSitDown();
                break;
            default:
                Debug.LogError("ERROR - THIS STATE DO NOT EXIST");
                break;
        }
		previousAnimationState = null;
    }
    public void OnAnimationEnded(Spine.AnimationState state, int trackIndex)
    { }
    public void OnAnimationStarted(Spine.AnimationState state, int trackIndex)
    {
        switch (State)
        {
            case AnimationStateMachine.IDLE:
                break;
            case AnimationStateMachine.WALK:
                break;
            case AnimationStateMachine.GREET:
                break;
            case AnimationStateMachine.DANCE:
                break;
            case AnimationStateMachine.IDLE_SIT:
                break;
            case AnimationStateMachine.PHONECALL_START:
                break;
            case AnimationStateMachine.PHONECALL_LOOP:
                break;
            case AnimationStateMachine.PHONECALL_STOP:
                break;
            case AnimationStateMachine.SPEECH_START:
                break;
            case AnimationStateMachine.SPEECH_STOP:
                break;
            case AnimationStateMachine.DEFAULT:
                break;
            case AnimationStateMachine.SIT_DOWN:
                break;
            default:
                Debug.LogError("ERROR - THIS STATE DO NOT EXIST");
                break;
        }
		// Holds the Spine state of the clip that just started; the completion handler sets it back
		// to null.
		previousAnimationState = state;
    }
    
    public void OnEventStarted(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (ChangeAnimation)
        {
            ChangeAnimation = false;
        }

        if (Animation.AnimationName == string.Empty)
            Debug.LogError("ERROR!!!!!!!!!!!!!!!");
        // Each frame rewrites loop and AnimationName for the current state. SkeletonAnimation
        // starts a clip only when the name actually changes, so writing the same name every frame
        // keeps it running.
        switch (State)
        {
            case AnimationStateMachine.IDLE:
                ChangeAnimation = true;
                UpdateIdle(Time.deltaTime, true);
                break;
            case AnimationStateMachine.WALK:
                Animation.loop = true;
                Animation.AnimationName = WALK;
                ChangeAnimation = true;
                UpdateWalk();
                break;
            case AnimationStateMachine.GREET:
                Animation.loop = false;
                Animation.AnimationName = GREET;
                ChangeAnimation = true;
                UpdateGreet();
                break;
            // The helper runs after the loop flag is written, so its setting wins and dance ends
            // up looping; for IDLE_SIT the opposite happens and loop ends up false.
            case AnimationStateMachine.DANCE:
                Animation.loop = false;
                Animation.AnimationName = DANCE_02;
                UpdateDance();
                break;
            case AnimationStateMachine.DEFAULT:
                UpdateDefault();
                break;
            case AnimationStateMachine.PHONECALL_START:
                Animation.loop = false;
                Animation.AnimationName = PHONE_START;
                ChangeAnimation = true;
                UpdatePhoneStart();
                break;
            case AnimationStateMachine.PHONECALL_STOP:
                Animation.loop = false;
                WaitForAnimationEnd = true;
                Animation.AnimationName = PHONE_END;
                ChangeAnimation = true;
                UpdatePhoneStop();
                break;
            case AnimationStateMachine.SPEECH_START:
                Animation.loop = true;
                Animation.AnimationName = TALK_LONG;
                UpdateSpeechSit();
                break;
            // SPEECH_STOP lasts a single frame: it sets Idle_Sit_00 and hands over to IDLE_SIT
            // straight away.
            case AnimationStateMachine.SPEECH_STOP:
                Animation.loop = false;
                Animation.AnimationName = IDLE_SIT_00;
                ChangeAnimation = true;
                State = AnimationStateMachine.IDLE_SIT;
                UpdateIdle(0, false);
                break;
            case AnimationStateMachine.PHONECALL_LOOP:
                Animation.loop = true;
                Animation.AnimationName = PHONE_LONG;
                ChangeAnimation = true;
                UpdatePhoneLoop();
                break;
            case AnimationStateMachine.SIT_DOWN:
                Animation.loop = false;
                Animation.AnimationName = SIT_DOWN;
                ChangeAnimation = true;
                UpdateSitDown();
                break;
            case AnimationStateMachine.IDLE_SIT:
                Animation.loop = true;
                ChangeAnimation = true;
                UpdateIdleSit(0, false);
                break;
        }
    }

    //--------------------------------------------
    private void UpdateIdle(float increment = 0, bool checktime = false)
    {
        // Standing idles play once, so the Complete callback can choose the next variant.
        if (Animation.loop)
            Animation.loop = false;
    }
    private void AnimationCompletedIdle()
    {
    
        if (State == AnimationStateMachine.IDLE)
        {
            string AnimationToPlay;
            // Standing idles alternate. After LastIdle 1 or 2 the seated pose Idle_Sit_00 plays
            // and LastIdle becomes 0; from 0 the next pick is a random Idle_01 or Idle_02.
            if (LastIdle == 1 || LastIdle == 2)
            {
                AnimationToPlay = IDLE_SIT_00;
                LastIdle = 0;        
            }
            else
            {
                // Random.Range with integer bounds excludes the upper bound, so only 1 or 2 comes
                // back.
                int RandomNumber = UnityEngine.Random.Range(1, 3);
                switch (RandomNumber)
                {
                    case 1:
                        AnimationToPlay = IDLE_01;
                        break;
                    case 2:
                        AnimationToPlay = IDLE_02;
                        break;
                    default:
                        AnimationToPlay = IDLE_SIT_00;
                        break;
                }
                LastIdle = RandomNumber;
            }
            
            Animation.AnimationName = AnimationToPlay;
            State = AnimationStateMachine.IDLE;
        }       
    }

    private void UpdateIdleSit(float increment = 0, bool checktime = false)
    {
        if (Animation.loop)
            Animation.loop = false;

        // The countdown runs only when checktime is true; Update passes false, so seated clips
        // advance through the Complete callback instead.
        if (WaitTime >= 0 && checktime)
        {
            WaitTime -= increment;
            if (WaitTime <= 0)
            {
                AnimationCompletedIdleSit();
            }
        }
    }

    private void AnimationCompletedIdleSit()
    {
            if (State == AnimationStateMachine.IDLE_SIT)
            {
                string AnimationToPlay;
                // Seated clips toggle: LastIdle 1 gives Idle_Sit_00 and sets LastIdle to 2, any
                // other value gives Idle_Sit_01 and sets it to 1. Arriving from a standing idle
                // with LastIdle 0 therefore starts with Idle_Sit_01.
                if (LastIdle == 1)
                {
                    Animation.loop = false;
                    AnimationToPlay = IDLE_SIT_00;
                    LastIdle = 2;
                }
                else
                {
                    Animation.loop = false;
                    AnimationToPlay = IDLE_SIT_01;
                    LastIdle = 1;
                }

                Animation.AnimationName = AnimationToPlay;
                State = AnimationStateMachine.IDLE_SIT;
                // Restarts the timer for the newly chosen clip.
                WaitTime = WaitConstant;
            }    
    }
    //--------------------------------------------
    private void UpdateWalk()
    {
        if (!Animation.loop)
            Animation.loop = true;

    }
    private void AnimationCompletedWalk()
    {
        // Sets the walk clip again after each completed cycle.
        Animation.AnimationName = WALK;
    }
    //-------------------------------------------
    private void UpdateGreet()
    {
        if (Animation.loop)
            Animation.loop = false;
    }
    private void AnimationCompletedGreet()
    {

    }
    //--------------------------------------------
    private void UpdateDance()
    {
        if (!Animation.loop)
            Animation.loop = true;
    }
    private void AnimationCompletedDance()
    {

    }
    //---------------------------------------
    private void UpdateDefault()
    {
        if (Animation.loop)
            Animation.loop = false;
    }
    private void AnimationCompletedDefault()
    {
        // DEFAULT plays whatever clip is already set and hands over to NextState once that clip
        // completes.
        State = NextState;       
    }
    //--------------------------------------------
    private void UpdatePhoneStart()
    {
        if (Animation.loop)
            Animation.loop = false;
    }
    private void UpdatePhoneLoop()
    {
        if (!Animation.loop)
            Animation.loop = true;
    }
    private void AnimationCompletedPhoneStart()
    {
            // The next Update switches to the looping Phone_Long clip.
            State = AnimationStateMachine.PHONECALL_LOOP;      
    }
    private void AnimationCompletedPhoneLoop()
    {
    }
    //--------------------------------------------
    private void UpdatePhoneStop()
    {
        if (Animation.loop)
            Animation.loop = false;
    }
    private void AnimationCompletedPhoneStop()
    {
        // The loop flag set here is cleared by the next Update through UpdateIdle, so this idle
        // also plays once before the idle picker runs.
        Animation.loop = true;
        Animation.AnimationName = IDLE_01;
        State = AnimationStateMachine.IDLE;
    }
    //-------------------------------------------
    private void UpdateSpeechSit()
    {
        if (!Animation.loop)
            Animation.loop = true;
    }
    private void AnimationCompletedSpeechSit()
    {

    }
    //-------------------------------------------
    private void UpdateSitDown()
    {
        if (Animation.loop)
            Animation.loop = false;
    }
    private void AnimationCompletedSitDown()
    {
        Animation.loop = false;
        // After sitting down the character moves to seated idles, starting with Idle_Sit_00;
        // Update in IDLE_SIT keeps loop off.
        State = AnimationStateMachine.IDLE_SIT;
        Animation.AnimationName = IDLE_SIT_00;
    }
}
