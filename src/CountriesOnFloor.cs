/*
 * At start, places num instances of countrySource across a rectangle in local XZ, rejecting
 * candidate points within radius of any ball already placed. Each ball gets a random country from
 * the combined main and extra lists. A coroutine then snaps each listed transform to its start
 * position and, after one second, tweens it to its end position with DOTween.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class CountriesOnFloor : MonoBehaviour
{
    public CountryBallBackground countrySource;

    public Vector2 area = new Vector2(5, 5);
    public int num = 100;
    public float radius = 12;


    public float duration = 2;


    [System.Serializable]
    public class TransformItem
    {
        public Transform target;
        public Vector3 startPosition;
        public Vector3 endPosition;
    }


    /// <summary>
    /// Each item is moved by startAnimation from startPosition to endPosition in world space.
    /// </summary>
    public TransformItem[] items;


    void Start()
    {
        List<CountryBallBackground> countrys = new List<CountryBallBackground>();
        List<CountryData> countryList = new List<CountryData>();
        countryList.AddRange(MainData.countryList);
        countryList.AddRange(MainData.countryExtraList);
        for (int i = 0; i < num; i++)
        {
            Vector3 position = new Vector3();
            // Keeps drawing candidates until one is at least radius from every placed ball, with
            // no cap on attempts. The first ball is accepted at once.
            do
            {
                position.x = Mathf.Lerp(-area.x / 2, area.x / 2, Random.value);
                position.z = Mathf.Lerp(-area.y / 2, area.y / 2, Random.value);
                bool exit = false;
                foreach (var item in countrys)
                {
                    // Both points are compared in world space, so radius is measured after this
                    // transform's scale and rotation.
                    if (Vector3.Distance(transform.TransformPoint(position), item.transform.position) < radius)
                    {
                        exit = true;
                        break;
                    }
                }

                if (exit)
                {
                    continue;
                }

                break;
            } while (true);

            CountryBallBackground background = Instantiate(countrySource);
            background.transform.position = transform.TransformPoint(position);
            // The random yaw of -20 to 20 degrees is set before parenting, and SetParent keeps the
            // world pose.
            background.transform.localEulerAngles = new Vector3(0, Random.Range(-20f, 20f), 0);

            background.transform.SetParent(transform);
            // Integer Range excludes Count, so every entry in the combined list can be chosen. An
            // empty list makes the index 0 lookup throw.
            background.setCountry(countryList[Random.Range(0, countryList.Count)]);
            countrys.Add(background);
        }

        // The coroutine is started by its method name, so renaming startAnimation requires
        // changing this string as well.
        StartCoroutine("startAnimation");
    }


    IEnumerator startAnimation()
    {
        foreach (var item in items)
        {
            item.target.position = item.startPosition;
        }

        // Targets rest at their start positions for one second before every tween begins at the
        // same moment.
        yield return new WaitForSeconds(1);
        foreach (var item in items)
        {
            item.target.DOMove(item.endPosition, duration).SetEase(Ease.OutCirc);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(-area.x, 0, area.y) / 2),
            transform.TransformPoint(new Vector3(area.x, 0, area.y) / 2));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(area.x, 0, area.y) / 2),
            transform.TransformPoint(new Vector3(area.x, 0, -area.y) / 2));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(area.x, 0, -area.y) / 2),
            transform.TransformPoint(new Vector3(-area.x, 0, -area.y) / 2));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(-area.x, 0, -area.y) / 2),
            transform.TransformPoint(new Vector3(-area.x, 0, area.y) / 2));
    }
}
