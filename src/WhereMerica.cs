/*
 * Builds a crowd of country balls, places one America ball wearing waldoHat among them, and saves
 * a camera render of the scene to a PNG. Start runs as a coroutine in several stages. It scatters
 * total random points in local XZ and spreads them apart over 30 frames. It then routes cam into a
 * 2048 by 2048 RenderTexture shown on testDisplay and spawns a decorated ball per point. After
 * waiting three seconds, it reads the texture back and writes it to disk. OnDrawGizmos shows the
 * area and the current points.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class WhereMerica : MonoBehaviour
{
    RenderTexture texture;
    public Camera cam;

    public CountryBallBackground countrySource;
    public CountryData america;
    public ObjectData waldoHat;
    public RawImage testDisplay;

    public int total = 1000;
    public int perFrame = 1000;

    public Vector2 area = new Vector2(5, 5);
    public float radius = 12;
    List<Vector3> pointList = new List<Vector3>();


    IEnumerator Start()
    {
        for (int i = 0; i < total; i++)
        {
            Vector3 position = new Vector3();
            position.x = Mathf.Lerp(-area.x / 2, area.x / 2, Random.value);
            position.z = Mathf.Lerp(-area.y / 2, area.y / 2, Random.value);

            pointList.Add(position);
        }

        for (int t = 0; t < 30; t++)
        {
            // Each pass compares every pair once, about 500,000 checks when total is 1000. Later
            // pairs see positions already moved earlier in the same pass.
            for (int a = 0; a < total; a++)
            {
                for (int b = a + 1; b < total; b++)
                {
                    // pullVector points from b to a, so the two updates push the pair apart by 20
                    // percent of their gap. For example, points 2 apart end up 2.4 apart.
                    Vector3 pullVector = pointList[a] - pointList[b];
                    if (pullVector.magnitude < radius)
                    {
                        pointList[a] += pullVector * 0.1f;
                        pointList[b] -= pullVector * 0.1f;
                    }
                }
            }

            // Yielding after each pass spreads the 30 passes over 30 frames.
            yield return null;
        }

        // From here on, cam renders into the texture rather than the screen.
        texture = new RenderTexture(2048, 2048, 8);
        cam.targetTexture = texture;
        testDisplay.texture = texture;
        List<CountryBallBackground> countrys = new List<CountryBallBackground>();
        List<CountryData> countryList = new List<CountryData>();
        countryList.AddRange(MainData.countryList);
        // Removing america keeps it out of the random picks, so it appears only at usIndex. The
        // extra country list is not added here.
        countryList.Remove(america);
        yield return null;
        // Exactly one index in 0..total-1 becomes the America ball, which gets no random
        // decorations.
        int usIndex = Random.Range(0, total);
        for (int i = 0; i < total; i++)
        {
            Vector3 position = pointList[i];
            CountryBallBackground background = Instantiate(countrySource);
            background.transform.position = transform.TransformPoint(position);
            background.transform.localEulerAngles = new Vector3(0, Random.Range(-20f, 20f), 0);
            background.transform.SetParent(transform);
            if (usIndex == i)
            {
                background.setCountry(america);
                background.setObject(waldoHat);
                background.gameObject.name = "usa";
            }
            else
            {
                var country = countryList[Random.Range(0, countryList.Count)];
                background.setCountry(country);
              
                
                // This roll passes about 28 percent of the time and chooses from the decoration
                // lists, with separate lists for nonBall countries.
                if (Random.value >= .72f)
                {
                    //바닥
                    if (country.nonBall)
                    {
                        background.setObject(
                            MainData.decorationListForNotBall[
                                Random.Range(0, MainData.decorationListForNotBall.Count)]);
                    }
                    else
                    {
                        background.setObject(MainData.decorationList[Random.Range(0, MainData.decorationList.Count)]);
                    }
                }

                // This equipment roll is independent of the decoration roll above, so a ball can
                // receive both, either or neither.
                if (Random.value >= .72f)
                {
                    //머리
                    if (country.nonBall)
                    {
                        background.setObject(
                            MainData.equipmentListForNotBall[
                                Random.Range(0, MainData.equipmentListForNotBall.Count)]);
                    }
                    else
                    {
                        background.setObject(MainData.equipmentList[Random.Range(0, MainData.equipmentList.Count)]);
                    }
                }
            }

            countrys.Add(background);
        }

        // The wait gives cam time to render frames of the spawned balls into the texture before it
        // is read back.
        yield return new WaitForSeconds(3);

        Texture2D tex = new Texture2D(2048, 2048);
        RenderTexture.active = texture;
        // ReadPixels copies from the active RenderTexture, so texture is made active first and
        // cleared afterwards.
        tex.ReadPixels(new Rect(0, 0, 2048, 2048), 0, 0);
        tex.Apply();
        RenderTexture.active = null;
        // The path is relative to the process working directory, and each run overwrites the same
        // file.
        File.WriteAllBytes("./whereMerica.png", tex.EncodeToPNG());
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
        // Draws the raw pointList values, which are local offsets. The list stays empty until
        // Start has run.
        foreach (Vector3 point in pointList)
        {
            Gizmos.DrawWireCube(point, Vector3.one);
        }
    }
}
