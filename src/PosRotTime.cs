/*
 * Holds one yacht track sample: position, heading and heel, pitch, time, sail state, speed,
 * distance to the leader and status. The heading's reversed unit direction is computed once in the
 * constructor.
 */
using UnityEngine;

[System.Serializable]
public class PosRotTime
{
  public float positionX;
  public float positionY;
  public float positionZ;
  public float tangX;
  public float tangY;
  public float theta;
  public float heelAng;
  public float pitch;
  public float chron;
  public byte sails;
  public float speed;
  public float distToLeader;
  public int status;
  public bool dataPnt;

  /// <summary>
  /// Fills the shared fields through the shorter constructor, then sets height, pitch, speed,
  /// leader distance and status.
  /// </summary>
  public PosRotTime(float posX, float posY, float posZ, float rot, float heelAng,
       float pitch, byte sails, float t, bool dataPnt, int status, float speed = 0f, float distToLeader = 0.0f)
:this(posX, posY, rot, heelAng, sails, t, dataPnt){
        positionZ = posZ;
        this.pitch = pitch;
        this.speed = speed;
        this.distToLeader = distToLeader;
        this.status = status;
    }

  public PosRotTime(float posX, float posY, float rot, float heelAng, byte sails, float t, bool dataPnt)
  {
    positionX = posX;
    positionY = posY;
    theta = rot;
    this.heelAng = heelAng;
    chron = t;
    this.sails = sails;
    this.dataPnt = dataPnt;
    // theta is in degrees; the tangent points a half turn from the heading.
    tangX = Mathf.Sin((theta + 180) * Mathf.Deg2Rad);
    tangY = Mathf.Cos((theta + 180) * Mathf.Deg2Rad);
    positionZ = 0;
  }

  public Vector2 pos()
  {
    return new Vector2(positionX, positionY);
  }
  public Vector3 pos3()
  {
    // The stored y maps to world z, with height given separately or 0.
    return new Vector3(positionX, 0, positionY);
  }
  public Vector3 pos3(float y)
  {
    return new Vector3(positionX, y, positionY);
  }

  /// <summary>
  /// Example: theta 0 gives (0, -1) and theta 90 gives (-1, 0).
  /// </summary>
  public Vector2 tang()
  {
    return new Vector2(tangX, tangY);
  }
}
