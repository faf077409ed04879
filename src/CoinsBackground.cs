/*
 * Spawns copies of coinSource at random points on a rectangle in this object's local XZ plane.
 * Each copy is tweened with DOTween along the local Y axis by distance over lifespan seconds and
 * is then destroyed. OnDrawGizmos outlines the spawn rectangle.
 */
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class CoinsBackground : MonoBehaviour
{
    public GameObject coinSource;

    public Vector2 spawnArea = new Vector2(5, 5);

    float timer;
    public float lifespan = 3;
    public float distance = 5;
    public float spawnPerSecond = 30;

    public bool adjustRotation;
    public Vector3 rotation;


    void Start()
    {
    }

    void Update()
    {
        // timer holds fractional spawns. At 30 per second and a 0.05 s frame it gains 1.5, so one
        // coin spawns and 0.5 carries over to the next frame.
        timer += Time.deltaTime * spawnPerSecond;
        while (timer > 1)
        {
            timer--;
            GameObject coin = Instantiate(coinSource);
            Vector3 position = new Vector3();
            position.x = Mathf.Lerp(-spawnArea.x / 2, spawnArea.x / 2, Random.value);
            position.z = Mathf.Lerp(-spawnArea.y / 2, spawnArea.y / 2, Random.value);

            coin.transform.position = transform.TransformPoint(position);

            position.y = distance;
            // The target keeps the spawn x and z with y set to distance, so the move runs along
            // local up at constant speed.
            coin.transform.DOMove(transform.TransformPoint(position), lifespan).SetEase(Ease.Linear);

            if (adjustRotation)
            {
                coin.transform.rotation = transform.rotation * Quaternion.Euler(rotation);
            }

            // The destroy delay equals the tween length, so each coin is removed as its move ends.
            Destroy(coin, lifespan);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(-spawnArea.x, 0, spawnArea.y) / 2),
            transform.TransformPoint(new Vector3(spawnArea.x, 0, spawnArea.y) / 2));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(spawnArea.x, 0, spawnArea.y) / 2),
            transform.TransformPoint(new Vector3(spawnArea.x, 0, -spawnArea.y) / 2));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(spawnArea.x, 0, -spawnArea.y) / 2),
            transform.TransformPoint(new Vector3(-spawnArea.x, 0, -spawnArea.y) / 2));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(-spawnArea.x, 0, -spawnArea.y) / 2),
            transform.TransformPoint(new Vector3(-spawnArea.x, 0, spawnArea.y) / 2));
    }
}
