/*
 * Push-to-talk voice chat for one player over Photon. The owner's copy adds a recorder in Start,
 * turns transmission on while Space is held in Update, and sends each encoded sample to every
 * other client by RPC. On those clients, the copy whose owner matches the packet's id hands it to
 * a VoiceChatPlayer on the same object.
 */
using Photon;
using UnityEngine;

public class PUNVoiceChat : Photon.MonoBehaviour
{
    /// <summary>
    /// Filled in Start and shadows the inherited photonView; it is null until then.
    /// </summary>
    private PhotonView photonView;

    void Start()
    {
        this.photonView = GetComponent<PhotonView>();

        if (photonView.isMine)
        {
            this.gameObject.AddComponent<VoiceChatRecorder>();
            VoiceChatRecorder.Instance.NetworkId = this.photonView.owner.ID;
            VoiceChatRecorder.Instance.PushToTalkKey = KeyCode.None;        // The key used to talk
            VoiceChatRecorder.Instance.ToggleToTalkKey = KeyCode.None;      // The key used to toggle mute state
            VoiceChatRecorder.Instance.Device = null;
            VoiceChatRecorder.Instance.NewSample += NewSampleEncoded;       // The pipeline of calls is: VoiceChatRecorder.Instance.NewSample() + VoiceChatRecorder.NewSampleEncoded() + VoiceChatPlayer.NewSample()
            VoiceChatRecorder.Instance.StartRecording();        
        }
    }

    void Update()
    {
        if (!photonView.isMine)
        {
            return;
        }

        // Holding Space transmits and releasing it stops; recording itself keeps running after
        // Start.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            VoiceChatRecorder.Instance.Transmitting = true;
        }

        if (Input.GetKeyUp(KeyCode.Space))
        {
            VoiceChatRecorder.Instance.Transmitting = false;
        }
    }

    private void NewSampleEncoded(VoiceChatPacket voiceChatPacket)
    {
        photonView.RPC("VoiceChatRPC", PhotonTargets.Others, voiceChatPacket.Data, voiceChatPacket.Length, voiceChatPacket.NetworkId);
    }

    [RPC]
    private void VoiceChatRPC(byte[] data, int length, int networkId)
    {
        // Packets whose id is not this view owner's are dropped.
        if (photonView.owner.ID != networkId)
        {
            return;
        }

        VoiceChatPacket voiceChatPacket = new VoiceChatPacket();
        voiceChatPacket.Compression = VoiceChatCompression.Speex;
        voiceChatPacket.Data = data;
        voiceChatPacket.Length = length;
        voiceChatPacket.NetworkId = networkId;

        // Needs a VoiceChatPlayer on this object; this class does not add one.
        GetComponent<VoiceChatPlayer>().OnNewSample(voiceChatPacket);           // The pipeline of calls is: VoiceChatRecorder.Instance.NewSample() + VoiceChatRecorder.NewSampleEncoded() + VoiceChatPlayer.NewSample()                
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {

        }
        else
        {
            
        }
    }
}
