/*
 * Declares the remaining static state of MainData that SelfInit fills: asset lists, the avatar,
 * unlocked content names, ad view times, the coin count, game-over info and the name-to-country
 * lookup used to resolve saved names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class MainData : MonoBehaviour {

    public static List<ObjectData> decorationList;  //饰品
    public static List<ObjectData> equipmentList;  //装备
    public static List<ObjectData> decorationListForNotBall;
    public static List<ObjectData> equipmentListForNotBall;

    public static CountryData avatarCountry;

    public static List<string> contentUnlockedList;

    public static List<System.DateTime> adMovieTimes;

    public static ObscuredInt coins;
    public static GameOverType gameoverType = GameOverType.Unknown;

    public static bool gameoverPreview;
    public static Action gameoverPreviewFallback;

    public static Dictionary<string, CountryData> countrySearchList;
}
