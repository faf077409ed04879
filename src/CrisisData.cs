/*
 * Describes one crisis as a ScriptableObject asset: its kind, icon, messages, source object,
 * tutorial panel data and tuning numbers such as hp, score and a per-second reduction.
 */
using UnityEngine;

public class CrisisData : ScriptableObject {

    public enum CrisisType {
        CountryAction,
        Character,
        Event,
        Other,
    }

    public Sprite icon;

    public string[] messages;
    public CrisisType crisisType;
    public Object source;

    public float scoreMatch;
    public TutorialPanel.Data instructionData;
    public bool bigBoss;
    public bool preventSpawning;

    [Range(0, 1)]public float reducePerSecond = 0.01f;

    public float hp = 1;
    [Range(0, 1)]public float happinessEarn = 0.01f;
    public int score = 10;

    public float level = 1f;
}
