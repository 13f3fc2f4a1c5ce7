/*
 * Spawns copies of a prefab as children of this object at a fixed rate and lets them fall until
 * they drop below a floor line. Awake caches the two marker transforms' local positions once, so
 * moving the markers later has no effect. StartToFall must run first: its coroutine adds a new
 * object to FallDownObjs every 1/SpawnRate seconds, and Update moves every listed object down and
 * removes any that pass the floor. StopToFall ends spawning and hands all remaining objects back
 * through GameObjectPoolManager.Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FallDownImageEffect : MonoBehaviour
{
    public Transform LeftTopPos;
    public Transform RightBottomPos;
    public float SpawnRate = 10f;
    public float FallDownSpeed = 20f;
    public float SpawnYOffset = 100f;

    public GameObject FallDownObjPreb;

    private float   fSpawnXPos;
    private float   fSpawnYPos;
    private float   fSpawnXRange;

    private float   fLimitYPos;

    private Coroutine   FallDownCoroutine;
    private bool        bBeginToFall;

    private IList<GameObject> FallDownObjs = new List<GameObject>();

    void Awake()
    {
        fSpawnXPos = LeftTopPos.localPosition.x;
        fSpawnYPos = LeftTopPos.localPosition.y;
        // Width of the spawn band; for example, a left marker at x -200 and a right marker at x
        // 300 give 500.
        fSpawnXRange = RightBottomPos.localPosition.x - LeftTopPos.localPosition.x;

        fLimitYPos = RightBottomPos.localPosition.y;
    }

    void Start()
    {
    }

    public void StartToFall()
    {
        // Stops any running spawn coroutine before starting a new one, so repeated calls restart
        // spawning rather than doubling the rate.
        if (FallDownCoroutine != null)
            StopCoroutine(FallDownCoroutine);
        FallDownCoroutine = StartCoroutine(SpawnFallDawnImage(SpawnRate));

        bBeginToFall = true;
    }

    public void StopToFall()
    {
        if (FallDownCoroutine != null)
            StopCoroutine(FallDownCoroutine);
        foreach (var item in FallDownObjs)
        {
            GameObjectPoolManager.Destroy(item);
        }
        FallDownObjs.Clear();
    }

    private void SpawnImageAtPos(float fXPos,float fYPos)
    {
        GameObject obj = (GameObject)GameObjectPoolManager.Spawn(FallDownObjPreb, Vector3.zero, Quaternion.identity);
        obj.transform.SetParent(transform);
        obj.GetComponent<RectTransform>().localPosition = new Vector3(fXPos, fYPos, 0);
        obj.transform.localScale = Vector3.one;
        FallDownObjs.Add(obj);
    }

    private void SpawnIamgeRandom(float fXpos,float fYpos,float fXRange,float fYRange,int num)
    {
        for(int i=0;i<num;i++)
        {
            // X lands between fXpos and fXpos + fXRange; y lands within fYRange above or below
            // fYpos.
            SpawnImageAtPos(fXpos+Random.Range(0, fXRange), fYpos+Random.Range(-fYRange, fYRange));
        }
    }

    IEnumerator SpawnFallDawnImage(float fRate)
    {
        // Seconds between spawns; the default rate of 10 gives 0.1 s, so ten objects per second.
        float fSpawnTime = 1/fRate;
        while(true)
        {
            SpawnIamgeRandom(fSpawnXPos, fSpawnYPos, fSpawnXRange, SpawnYOffset,1);
            yield return new WaitForSeconds(fSpawnTime);
        }
    }

    void Update()
    {
        if (bBeginToFall)
        {
            for (int i = 0; i < FallDownObjs.Count; i++)
            {
                GameObject Obj = FallDownObjs[i];
                // Translate defaults to the object's own space; at the default speed of 20 this
                // moves 20 units per second.
                Obj.transform.Translate(Vector3.down * FallDownSpeed * Time.deltaTime);

                // Both values are local positions, so the floor only lines up when the markers
                // share this object as their parent.
                if (Obj.transform.localPosition.y < fLimitYPos)
                {
                    FallDownObjs.Remove(Obj);
                    // Removal shifts the next element into slot i, so stepping back keeps that
                    // element from being skipped.
                    i--;
                    GameObjectPoolManager.Destroy(Obj);
                }
            }
        }
    }
}
