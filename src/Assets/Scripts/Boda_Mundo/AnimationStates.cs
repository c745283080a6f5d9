// States of the avatars' animators: CharacterAnimator (Spine) and CharacterAnimatorMecanim.

public enum AnimationStateMachine
{
	IDLE,
	WALK,
	STOP_WALKING,
	GREET,
	DANCE,
	DEFAULT,
	IDLE_SIT,
	PHONECALL_START,
	PHONECALL_LOOP,
	PHONECALL_STOP,
	SPEECH_START,
	SPEECH_STOP,
	SIT_DOWN
}

public enum AnimationStateMachineMec
{
	NONE,
	WALK,
	STOP_WALKING,
	SIT_DOWN,
	SIT_UP,
	TALK_START,
	TALK_STOP,
	PHONE_START,
	PHONE_STOP,
	ANGRY,
	CONFUSION,
	LAUGH,
	FREAK_OUT,
	SAD,
	SLEEP,
	LOVE,
	MALICE,
	SURPRISE,
	SHAME
}

// Sent as the Animator's "ExpresionOp" number
public enum ExpresionsStatemachine
{
	NONE,
	LAUGH,
	CONFUSION,
	ANGRY,
	SURPRISE,
	SHAME,
	SAD,
	CELEBRATE,
	DANCE_01,
	DANCE_02
}

// 0 (the default) stands; the mission data's initial state number
public enum InitialState
{
	SIT = 1
}
