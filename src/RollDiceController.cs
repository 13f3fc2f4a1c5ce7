/*
 * Places one die and drives it through its Animator. Init picks a random heading and distance that
 * depend on the side, then sets the "Number" parameter. The manager later stops the animation,
 * switches layers and toggles the fire object.
 */
using UnityEngine;
using System;

public class RollDiceController : MonoBehaviour
{
    public Animator anim;
    public GameObject Body;
    public GameObject FireEffect;

    void Start()
    {
       
    }
    public void Init(int num, bool left)
    {

        float rotY = 0f;
        float ZPosV = 0f;

        if (left)
        {
            // Integer Random.Range leaves out its max, so a left die faces 80–99 degrees, a right
            // die faces 260–279 degrees, and ZPosV is -4 or -3.
            rotY = UnityEngine.Random.Range(80, 100);
        }
        else
        {
            rotY = UnityEngine.Random.Range(260, 280);
        }
        ZPosV = UnityEngine.Random.Range(-4, -2);


        
        transform.rotation = Quaternion.Euler(0, rotY, 0);

        // Rotating a negative forward offset puts the die 3 or 4 units behind its heading. For
        // example, rotY 90 with ZPosV -3 gives local position (-3, 0, 0).
        Vector3 forwardLocalPos = transform.rotation * (Vector3.forward* ZPosV);
        transform.localPosition = forwardLocalPos;
       
        SetDiceNumber(num);

    }
    public void SetDiceNumber(int num)
    {
        anim.enabled = true;
        anim.SetInteger("Number", num);
    }
    public void SetToUILayer()
    {
        gameObject.layer = 8;
        Body.layer= 8;
    }
    public void SetToDefaultLayer()
    {
        gameObject.layer = 0;
        Body.layer = 0;
    }
    public void StopAnim()
    {
        // Setting Number back to 0 before turning the Animator off means the next SetDiceNumber
        // starts from that value.
        anim.SetInteger("Number", 0);
        anim.enabled = false;
    }

    public void StartFire()
    {
        FireEffect.SetActive(true);
    }
    public void StopFire()
    {
        FireEffect.SetActive(false);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            anim.SetInteger("Number", 2);
        }
    }
}
