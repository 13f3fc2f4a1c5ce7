/*
 * Plays coin-style flight effects through a singleton that Awake assigns, so the last instance to
 * wake is the one Instance returns. StartToFly records the target and the callback, shows the
 * target, and spawns Number images at the start point. Each image fades in and tweens to the
 * target after a delay that grows by 0.1 s per image, then goes back to the pool and punches the
 * target's scale. The last image's punch hides the target and runs the callback.
 * GenerateBurstImage is a separate path that scatters images before sending them to a point.
 * FlyObjs tracks every live image so ClearFlyObjs can stop their tweens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FlyImageEffect : MonoBehaviour {

    private static FlyImageEffect instance;

    public delegate void OnEffectEnd();

    public static FlyImageEffect Instance
    {
        get { return instance; }
    }

    public GameObject FlyObjPreb;
    public RectTransform CoinTarget;

    public int Number = 5;
    public float SpiltSpace = 5;

    private RectTransform BeginTrans;
    private RectTransform EndTrans;

    private float ImageWidth;
    private float ImageHeight;

    private GameObject EndPosObj;
    private List<GameObject> FlyObjs = new List<GameObject>();

    /// <summary>
    /// Read when each image is generated, so it must be set before GenerateFlyImages runs, as
    /// StartToFly does.
    /// </summary>
    public OnEffectEnd OnEffectEndMethod;

    void Awake()
    {
        instance = this;
        ImageWidth = FlyObjPreb.GetComponent<RectTransform>().rect.width;
        ImageHeight = FlyObjPreb.GetComponent<RectTransform>().rect.height;
        Debug.Log(ImageWidth + "|" + ImageHeight);
    }

    // Use this for initialization
    void Start () {

	}


    public void StartToFly(RectTransform beginTrans, RectTransform endTrans, OnEffectEnd endMethond, float time = 2f)
    {
        BeginTrans = beginTrans;
        EndTrans = endTrans;
        EndPosObj = endTrans.gameObject;
        EndPosObj.SetActive(true);
        OnEffectEndMethod = endMethond;
        GenerateFlyImages(beginTrans, Number);
    }

    public void FlyToTopCoin(RectTransform beginTrans,OnEffectEnd endMethod)
    {
        StartToFly(beginTrans, CoinTarget, endMethod);
    }

    public void GenerateFlyImages(RectTransform beginTrans,int number)
    {
        float fCenterX = beginTrans.position.x;
        float fCenterY = beginTrans.position.y;
        int iSpaceCount = (number - 1);
        int iSpiltCount = number - 2;
        float fBeginPos = -(ImageWidth * iSpiltCount + iSpaceCount * SpiltSpace) / 2 - ImageWidth / 2 + fCenterX;

        // With Number 5 the delays are 0, 0.1, 0.2, 0.3 and 0.4 s. The last image lands at 0.9 s
        // and its 0.1 s punch ends the effect. With a count of 0 nothing spawns and the callback
        // never runs.
        for (int i = 0; i < number; i++)
        {
            // Every image starts at the same center point; only the delay staggers them.
            Vector3 spawnPos = new Vector3(fCenterX, fCenterY, 0);
            // Only the final index carries the end flag, because it has the longest delay and so
            // lands last.
            if (i == number - 1)
            {
                GenerateFlyImage(spawnPos, i * 0.1f,true);
            }
            else
            {
                GenerateFlyImage(spawnPos, i * 0.1f, false);
            }
        }
    }

    public void GenerateFlyImage(Vector3 beginPos,float delayTime,bool bLastMove)
    {
        GameObject go = (GameObject)GameObjectPoolManager.Spawn(FlyObjPreb, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(transform);
        go.transform.position = beginPos;
        go.transform.localScale = Vector3.one;
        go.GetComponent<ImageAnimator>().Play();
        FlyObjs.Add(go);
        // These fields are copied into locals so the closures below keep this call's target and
        // callback even if StartToFly runs again before the tweens finish.
        RectTransform endTrans = EndTrans;
        GameObject endPosObj = EndPosObj;
        OnEffectEnd endMethod = OnEffectEndMethod;

        //Move for 0.5s
        Color tempColor = go.GetComponent<Image>().color;
        // Alpha starts at half and fades to full over 0.2 s, beginning at the same delay as the
        // flight.
        go.GetComponent<Image>().color = new Color(tempColor.r, tempColor.g, tempColor.b, 0.5f);
        go.GetComponent<Image>().DOFade(1, 0.2f).SetDelay(delayTime);

        // The move targets the target's world position with z forced to 0. InCubic starts slowly
        // and speeds up into the target.
        go.GetComponent<RectTransform>().DOMove(new Vector3(endTrans.position.x, endTrans.position.y, 0), 0.5f).SetEase(Ease.InCubic).SetDelay(delayTime).OnComplete(delegate()
        {
            FlyObjs.Remove(go);
            GameObjectPoolManager.Destroy(go);
            if (bLastMove)
            {
                // Punch of 1.2 on x and y for 0.1 s, with 10 vibrations and full elasticity; the
                // scale returns to normal when it ends.
                endPosObj.GetComponent<RectTransform>().DOPunchScale(new Vector3(1.2f,1.2f,0),0.1f,10,1f).OnComplete(delegate () {
                    endPosObj.SetActive(false);
                    OnLastMoveEnd(endMethod);
                });
            }
            else
            {
                endPosObj.GetComponent<RectTransform>().DOPunchScale(new Vector3(1.2f, 1.2f, 0), 0.1f, 10, 1f);
            }         
        });
    }

    void ClearFlyObjs()
    {
        foreach (var item in FlyObjs)
        {
            // DOKill stops the move, scale and fade tweens without completing them, so their
            // OnComplete handlers do not act on an object already handed back to the pool.
            item.transform.DOKill();
            item.GetComponent<Image>().DOKill();
            GameObjectPoolManager.Destroy(item);
        }
        FlyObjs.Clear();
    }

    // center width height targetPos num
    public float GenerateBurstImage(Vector3 center,float width,float height,Vector3 targetPos,int num)
    {
        // Any images still flying from an earlier effect are stopped and released first.
        ClearFlyObjs();
        float range = width/2;
        float MoveTotalTime = 1f;
        float MaxSpawnTime = 0f;

        for (int i = 0; i < num; i++)
        {
            float fRandomRange = Random.Range(-range, range);
            // X offset falls within half the width on either side of center; the rise below goes
            // up to height above that point.
            Vector3 randPos = new Vector3(fRandomRange, 0, 0) + center;

            float fRandomHeight = Random.Range(0, height);
            Vector3 destPos = randPos + new Vector3(0, fRandomHeight, 0);

            // Each image appears up to 0.5 s late. MaxSpawnTime keeps the largest delay for the
            // duration that is returned.
            float fRandTime = Random.Range(0, 0.5f);
            if (fRandTime > MaxSpawnTime)
                MaxSpawnTime = fRandTime;
            // randPos and destPos are declared inside the loop, so each scheduled callback
            // captures its own pair.
            StarUtil.Timer.Register(fRandTime, delegate () {
                GameObject go = (GameObject)GameObjectPoolManager.Spawn(FlyObjPreb, Vector3.zero, Quaternion.identity);
                go.transform.SetParent(transform);
                go.transform.position = randPos;
                go.transform.localScale = Vector3.zero;
                FlyObjs.Add(go);

                ImageAnimator imgAnim = go.GetComponent<ImageAnimator>();
                // Starts the animation on a random frame from 0 to 63. Play indexes sprites
                // directly, so the prefab's animator needs at least 64 frames.
                int ranValue = Random.Range(0, 64);
                imgAnim.Play(ranValue);


                //Move
                go.GetComponent<RectTransform>().DOScale(Vector3.one, 0.5f);
                // The first 0.5 s leg grows the image from zero while it rises. The second 0.5 s
                // leg shrinks it to 0.2 while it flies to targetPos.
                go.GetComponent<RectTransform>().DOMove(destPos, 0.5f).OnComplete(delegate () {
                    go.GetComponent<RectTransform>().DOScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f);
                    go.GetComponent<RectTransform>().DOMove(targetPos, 0.5f).OnComplete(delegate () {
                        FlyObjs.Remove(go);
                        GameObjectPoolManager.Destroy(go);
                    });
                });
    
            });
        }

        // The two 0.5 s legs plus the latest start; delays of 0.1, 0.4 and 0.25 return 1.4 s.
        MoveTotalTime += MaxSpawnTime;


        return MoveTotalTime;
    }

    private void OnLastMoveEnd(OnEffectEnd endMethod)
    {
        Debug.Log("Move End");
        // The callback is optional, so a null one is skipped.
        if (endMethod != null)
        {
            endMethod();
        }
    }

    private void OnEachMoveEnd()
    {

    }

    // Update is called once per frame
    void Update () {
		
	}
}
