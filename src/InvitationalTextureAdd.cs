/*
 * Receives the invitationalReplaceTexture broadcast and puts the texture on this renderer's own
 * material instance.
 */
using UnityEngine;

public class InvitationalTextureAdd : MonoBehaviour {

    public void invitationalReplaceTexture(Texture2D thisTexture)
    {
        GetComponent<Renderer>().material.mainTexture = thisTexture;
    }
}
