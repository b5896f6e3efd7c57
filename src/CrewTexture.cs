using UnityEngine;

//A class for updating the crew jersey textures when a new
//team texture is loaded or registers
public class CrewTexture : MonoBehaviour
{
	public CrewTexture()
	{
    }

    //set the function of this class requires your tag to be registered correctly
    public void setCrewForTeam(Texture2D tex)
    {
        // Using .material makes a per-renderer copy, so setting the texture affects only this
        // crew.
        GetComponent<Renderer>().material.mainTexture = tex;
    }
}
