/*
 * Plays a seated NPC's Spine animations through a small state machine. Each frame, Update sets the
 * animation name and loop flag for the current State. The Complete callback registered in Start
 * moves State on, for example from phone start to phone loop, or from phone end or speech end back
 * to idle. Idle alternates between idle_sit_1 and idle_sit_2 by way of WAIT, which counts WaitTime
 * down and then returns to PrevState. Callers switch animations with SetNPCAnimationStateMachine.
 */
using UnityEngine;

public class NPCAnimator : MonoBehaviour 
{
	public SkeletonAnimation Animation;
	/// <summary>
	/// State selects both the per-frame setup in Update and the handler that runs on completion;
	/// WAIT returns to PrevState, and DEFAULT goes to NextState, which is not reassigned in this
	/// class.
	/// </summary>
	private NPCAnimationStateMachine State = NPCAnimationStateMachine.IDLE_SIT;
	private NPCAnimationStateMachine PrevState = NPCAnimationStateMachine.IDLE_SIT;
	private NPCAnimationStateMachine NextState = NPCAnimationStateMachine.IDLE_SIT;
	
	/// <summary>
	/// The stop states set this in Update; the speech completion handler returns to idle only while
	/// it is true, and then clears it.
	/// </summary>
	private bool WaitForAnimationEnd;
	
	private Spine.AnimationState previousAnimationState;
	
	private bool ChangeAnimation;
	private bool IsPlaying;
	
	/// <summary>
	/// Seconds left before the next idle variant; it is reset to WaitConstant, so the idle variant
	/// switches about every 2 seconds.
	/// </summary>
	private float WaitTime = 2f;
	private float WaitConstant = 2f;
	
	/// <summary>
	/// Records which idle variant played last, 1 or 2; the next idle picks the other one.
	/// </summary>
	private int LastIdle = 1;
	private string Animationnamestring;
	
	
	/// <summary>
	/// The event handlers are attached after Reset, and then the idle cycle starts; because
	/// WaitTime begins at 2, this first moves State to WAIT.
	/// </summary>
	void Start()
	{
		Animation.Reset();
		
		Animation.state.End += OnAnimationEnded;
		Animation.state.Complete += OnAnimationCompleted;
		Animation.state.Start += OnAnimationStarted;
		Animation.state.Event += OnEventStarted;
		
		AnimationCompletedIdleSit();
		

	}
	
	/// <summary>
	/// Clearing the tracks stops the current animation at once; the next Update then sets the name
	/// and loop flag for the new State.
	/// </summary>
	public void SetNPCAnimationStateMachine(NPCAnimationStateMachine st, bool loop)
	{
		Animation.loop = false;
		Animation.state.ClearTracks();
		State = st;
		IsPlaying = false;
		

	}
	
	/// <summary>
	/// Spine raises Complete at the end of every play-through, including each cycle of a looping
	/// animation, so these handlers can run many times within one state.
	/// </summary>
	public void OnAnimationCompleted(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		string toPut = state.GetCurrent(trackIndex).Animation.Name;
		
		
		
		switch (State)
			{
				case NPCAnimationStateMachine.IDLE_SIT:       
		        	AnimationCompletedIdleSit();
		            break;
		        case NPCAnimationStateMachine.PHONECALL_START:    
		        	AnimationCompletedPhoneStart();
		            break;
		        case NPCAnimationStateMachine.PHONECALL_LOOP:    
		        	AnimationCompletedPhoneLoop();
		           
		            break;
		        case NPCAnimationStateMachine.PHONECALL_STOP:      
		        	AnimationCompletedPhoneStop();
		            break;
		        case NPCAnimationStateMachine.SPEECH_SIT_START:       
		        	AnimationCompletedSpeechSit();
		            break;
		        case NPCAnimationStateMachine.SPEECH_SIT_STOP:
		        	AnimationCompletedSpeechSit();
		            break;
		        case NPCAnimationStateMachine.DEFAULT: 
					AnimationCompletedDefault();
		            break;
		       case NPCAnimationStateMachine.WAIT:         
				break;
		        default:
		        	Debug.LogError("ERROR - THIS STATE DO NOT EXIST");
		            break;
			}
		
		previousAnimationState = null;
	}
	
	public void OnAnimationEnded(Spine.AnimationState state, int trackIndex)
	{
	}
	
	public void OnAnimationStarted(Spine.AnimationState state, int trackIndex)
	{
		switch (State)
			{
				case NPCAnimationStateMachine.IDLE_SIT:       
		            break;
		        case NPCAnimationStateMachine.PHONECALL_START:    
		            break;
		        case NPCAnimationStateMachine.PHONECALL_LOOP:    
		        	
		           
		            break;
		        case NPCAnimationStateMachine.PHONECALL_STOP:      
		            break;
		        case NPCAnimationStateMachine.SPEECH_SIT_START:       
		            break;
		        case NPCAnimationStateMachine.SPEECH_SIT_STOP:
		            break;
		        case NPCAnimationStateMachine.DEFAULT: 
		            break;
		       case NPCAnimationStateMachine.WAIT:         
					break;
		        default:
		        	Debug.LogError("ERROR - THIS STATE DO NOT EXIST");
		            break;
			}
		
		previousAnimationState = state;
	}
	
	public void OnEventStarted(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
	}
	
	
	void Update()
	{
		if(Animation.AnimationName == string.Empty)
		{
			Debug.LogError("ERROR!!!!!!!!!!!!!!!");
		}
		switch (State)
			{
				// In idle, the completion step runs every frame instead of waiting for a Spine
				// event, so WaitTime sets the timing of the switch between variants.
				case NPCAnimationStateMachine.IDLE_SIT:       
					ChangeAnimation = true;
		            UpdateIdleSit();
					
					AnimationCompletedIdleSit();
		            break;
		        case NPCAnimationStateMachine.PHONECALL_START:    
						Animation.AnimationName = "phone_start";
			            ChangeAnimation = true;
					
			        
		            UpdatePhoneStart();
		            break;
		        case NPCAnimationStateMachine.PHONECALL_LOOP:    
					Animation.loop = true;
			        Animation.AnimationName = "phone_long";
			        ChangeAnimation = true;
					
			        UpdatePhoneLoop();
		           
		            break;
		        case NPCAnimationStateMachine.PHONECALL_STOP:  
					Animation.loop = false;
					WaitForAnimationEnd = true;
						Animation.AnimationName = "phone_end";
			            ChangeAnimation = true;
					
			        
		            UpdatePhoneStop();
		            break;
		        case NPCAnimationStateMachine.SPEECH_SIT_START:    
					Animation.AnimationName = "talk_long";
		            UpdateSpeechSit();
		            break;
		        case NPCAnimationStateMachine.SPEECH_SIT_STOP:
					Animation.loop = false;
					WaitForAnimationEnd = true;
						Animation.AnimationName = "idle_sit_1";
						ChangeAnimation = true;
		            break;
		        case NPCAnimationStateMachine.DEFAULT:
		            break;
		        case NPCAnimationStateMachine.WAIT:
					// WAIT can end only once WaitTime has dropped below WaitConstant, so at least
					// one frame passes after a reset. Starting from 2 at 60 fps, WAIT lasts about
					// 1.9 s; after that, State and WAIT alternate each frame until WaitTime
					// reaches 0 and the next idle starts.
					if(WaitTime < WaitConstant)
					{
						if(WaitTime <= 0.1f)
						{
							State = PrevState;
							Debug.Log("state en wait "+State);
						}
					}
					WaitTime -= Time.deltaTime;
					break;
			}
	}
	
	#region IDLE_SIT
	void UpdateIdleSit()
	{
		if(Animation.loop)
		{
			Animation.loop = false;
		}
	}
	
	void AnimationCompletedIdleSit()
	{
		if(State == NPCAnimationStateMachine.IDLE_SIT)
		{
			string AnimationNameString;
			
			if(LastIdle == 1)
			{
				Animation.loop = false;
				AnimationNameString = "idle_sit_2";
				
				
			}
			else
			{
				Animation.loop = false;
				AnimationNameString = "idle_sit_1";
				
				
			}
			// The chosen name is applied only after the wait has run out; until then, idle hands
			// over to WAIT and stores itself in PrevState.
			if(WaitTime <= 0)
			{
				Animation.AnimationName = AnimationNameString;
				LastIdle = AnimationNameString == "idle_sit_2" ? 2 : 1;
				State = NPCAnimationStateMachine.IDLE_SIT;
				
				WaitTime = WaitConstant;
			}
			else
			{
				PrevState = State;
				State = NPCAnimationStateMachine.WAIT;
			}
		}
	}
	
	#endregion
	
	#region PHONE
	
	void UpdatePhoneStart()
	{
		if(Animation.loop)
		{
			Animation.loop = false;
		}
	}
	
	void UpdatePhoneLoop()
	{
		if(!Animation.loop)
		{
			Animation.loop = true;
		}
	}
	
	/// <summary>
	/// When the one-shot phone start finishes, the looping phone animation takes over in the next
	/// Update.
	/// </summary>
	void AnimationCompletedPhoneStart()
	{
		State = NPCAnimationStateMachine.PHONECALL_LOOP;
	}
	
	void AnimationCompletedPhoneLoop()
	{
		
	}
	
	void UpdatePhoneStop()
	{
		if(Animation.loop)
		{
			Animation.loop = false;
		}
	}
	
	void AnimationCompletedPhoneStop()
	{
		Animation.loop = false;
		State = NPCAnimationStateMachine.IDLE_SIT;
		Animation.AnimationName = "idle_sit_1";
	}
	
	#endregion
	
	
	
	#region TALK_SIT
	void UpdateSpeechSit()
	{
		if(!Animation.loop)
		{
			Animation.loop = true;
		}
	}
	
	void AnimationCompletedSpeechSit()
	{
		Debug.Log("SpeechFIN");
		if(WaitForAnimationEnd)
		{
			Debug.Log("SpeechFin GoTOIDle");
			WaitForAnimationEnd = false;
			Animation.loop = false;
			State = NPCAnimationStateMachine.IDLE_SIT;
			
			Animationnamestring = "idle_sit_1";
		    Animation.AnimationName = Animationnamestring;
			ChangeAnimation = true;
		}
	}
	#endregion
	
	#region DANCE
	
	void UpdateDance()
	{
		if(!Animation.loop)
		{
			Animation.loop = true;
		}
	}
	
	void AnimationCompletedDance()
	{
		
		
	}
	#endregion
	
	#region DEFAULT
	void UpdateDefault()
	{
		if(Animation.loop)
		{
			Animation.loop = false;
		}
	}
	
	void AnimationCompletedDefault()
	{
			// DEFAULT moves to NextState when its animation completes; because NextState stays
			// IDLE_SIT in this class, this resumes idling.
			State = NextState;
	}
	#endregion
}
