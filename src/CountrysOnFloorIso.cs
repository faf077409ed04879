/*
 * At start, lays out country balls in a staggered grid over a rectangle in local XZ and gives each
 * one a random country from the combined main and extra lists. Even rows hold cols balls centred
 * in cols equal cells. Odd rows hold cols + 1 balls running from edge to edge, so they fall
 * between the even rows' balls. OnDrawGizmos outlines the rectangle and draws a sphere at every
 * grid slot using the same formulas.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class CountrysOnFloorIso : MonoBehaviour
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


    public TransformItem[] items;
    public int rows = 3;
    public int cols = 3;


    void Start()
    {
        List<CountryData> countryList = new List<CountryData>();
        countryList.AddRange(MainData.countryList);
        countryList.AddRange(MainData.countryExtraList);


        for (int i = 0; i < rows; i++)
        {
            // i % 2 adds one extra slot on odd rows.
            for (int j = 0; j < cols + i % 2; j++)
            {
                Vector3 position = new Vector3();

                // Rows span the full depth: with rows = 3, i/2 gives 0, 0.5 and 1. With rows = 1,
                // the fraction is 0/0.
                position.z = Mathf.Lerp(-area.y / 2, area.y / 2, i / (rows - 1f));

                if (i % 2 == 0)
                {
                    // With cols = 3, the fractions are 1/6, 1/2 and 5/6, which are the centres of
                    // three equal cells.
                    position.x = Mathf.Lerp(-area.x / 2, area.x / 2, (j + .5f) / cols);
                }
                else
                {
                    // With cols = 3, j runs from 0 to 3 and gives 0, 1/3, 2/3 and 1, so odd rows
                    // touch both edges.
                    position.x = Mathf.Lerp(-area.x / 2, area.x / 2, j / (cols * 1f));
                }


                CountryBallBackground background = Instantiate(countrySource);
                background.transform.position = transform.TransformPoint(position);

                background.transform.SetParent(transform);
                background.setCountry(countryList[Random.Range(0, countryList.Count)]);
            }
        }
    }


    void Update()
    {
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


        // Repeats Start's layout so the editor shows the slots before play.
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols + i % 2; j++)
            {
                Vector3 position = new Vector3();

                position.z = Mathf.Lerp(-area.y / 2, area.y / 2, i / (rows - 1f));

                if (i % 2 == 0)
                {
                    position.x = Mathf.Lerp(-area.x / 2, area.x / 2, (j + .5f) / cols);
                }
                else
                {
                    position.x = Mathf.Lerp(-area.x / 2, area.x / 2, j / (cols * 1f));
                }


                Gizmos.DrawWireSphere(transform.TransformPoint(position), 1.0f);
            }
        }
    }
}
