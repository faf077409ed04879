/*
 * Collects statistics for a single play session in TempData.current, which startNew replaces with
 * a fresh instance and clear drops. Gameplay code fills the counters and depression samples during
 * a run, and pushValueToMain then adds the weapon counters to cumulative ObscuredPrefs keys and
 * the time, peace, kill and crisis counts to MainData's saved totals.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Reflection;

public class TempData {

    public float scoreRecord;

    public int coinRecord;

    public float timeRecord;

    public float worldPeaceTimeRecord;

    public int crisisFixedRecord;

    public int innocentKillRecord;

    public int tapRecord;

    public int droneRecord;

    public int minigunRecord;

    public int nukeRecord;

    public int nukeHitRecord;

    public int taserRecord;

    public int mcFreedomRecord;

    public class PlayerDepression {
        public float happiness;
        public float time;
    }

    /// <summary>
    /// One sample per recordPlayerDepression call, in call order, stamped with Time.time in seconds
    /// since the game started.
    /// </summary>
    public List<PlayerDepression> playerDepressRecord = new List<PlayerDepression>();

    private PropertyInfo[] _PropertyInfos;

    public static TempData current {
        get;
        private set;
    }

    public static void startNew() {
        current = new TempData();
    }

    public static void clear() {
        current = null;
    }

    public void recordPlayerDepression(float happiness) {
        var d = new PlayerDepression() {
            happiness = happiness,
            time = Time.time,
        };
        playerDepressRecord.Add(d);
    }

    /// <summary>
    /// Adds rather than replaces, so calling it twice for one session counts that session twice;
    /// the MainData totals are read from TempData.current, not this instance, so current must be
    /// set.
    /// </summary>
    public void pushValueToMain() {
        pushValueToSave("tapUse", tapRecord);
        pushValueToSave("droneUse", droneRecord);
        pushValueToSave("minigunUse", minigunRecord);
        pushValueToSave("nukeUse", nukeRecord);
        pushValueToSave("nukeHit", nukeHitRecord);
        pushValueToSave("taserHit", taserRecord);
        pushValueToSave("mcFreedomSold", mcFreedomRecord);
        MainData.gameTime += TempData.current.timeRecord;
        MainData.worldPeaceTime += TempData.current.worldPeaceTimeRecord;
        MainData.innocentKills += TempData.current.innocentKillRecord;
        MainData.problemSolves += TempData.current.crisisFixedRecord;
    }

    private void pushValueToSave(string key, int value) {
        // Reads the saved total, 0 if absent, and writes back the sum, so a saved 10 plus a run
        // value of 3 stores 13.
        ObscuredPrefs.SetInt(key, ObscuredPrefs.GetInt(key, 0) + value);
    }

    public override string ToString() {
        return string.Format("scoreRecord: {0}\ncoinRecord: {1}\ntimeRecord: {2}\nworldPeaceTimeRecord: {3}\ncrisisFixedRecord: {4}\ninnocentKillRecord: {5}" +
            "\ntapRecord: {6}\ndroneRecord: {7}\nminigunRecord: {8}\nnukeRecord: {9}\nnukeHitRecord: {10}\ntaserRecord: {11}\nmcBurgerRecord: {12}"
            , scoreRecord, coinRecord, timeRecord, worldPeaceTimeRecord, crisisFixedRecord, innocentKillRecord,
            tapRecord, droneRecord, minigunRecord, nukeRecord, nukeHitRecord, taserRecord, mcFreedomRecord);
    }
}
