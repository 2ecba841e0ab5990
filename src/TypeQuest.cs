/*
 * Inspector-defined quest entry that Quest draws into slots and QuestPanel displays.
 */
using UnityEngine;
using System;

[Serializable]
public class TypeQuest
{
	public string name;
	public string decription;


	public Type _type;
	/// <summary>
	/// QuestPanel branches on the numeric values, 0 for mail, 1 to 4 for subscribe and 29 for
	/// SetSex, so reordering changes behaviour.
	/// </summary>
	public enum Type
	{
		EnterMail,
		SubscribeFacebook,
		SubscrideVk,
		SubscribeTwitter,
		SubscribeYoutube,
		TranscriptInfo,
		StealCrypto,
		StealInfo,
		FindCrypto,
		FindInfo,
		DeadEnemy,
		StealthLevel,
		HackingServer,
		HackingCameraConsole,
		HackingControlConsole,
		HackingDoor,
		DestroyGenerator,
		DestroyBarrel,
		DestroyTurret,
		DroneHackingDoor,
		DroneDeadEnemy,
		FindLevelSound,
		FindLevelCombat,
		FindLevelScanner,
		FindLevelElectro,
		FindLevelTimerSound,
		FindLevelTimerLaser,
		FindLevelFirstKit,
		FindLevelChip,
		SetSex
	}

	/// <summary>
	/// Progress at or above this value marks the quest done.
	/// </summary>
	[Tooltip("Сколько чего то необходимо для выполнения")]
	public int target;
	public TypeAward _typeAward;
	public enum TypeAward
	{
		Crypto,
		Gold
	}
	public int award;
	/// <summary>
	/// Quest.SetArray draws from lower categories first.
	/// </summary>
	[Tooltip("Чем ниже тем раньше к выдаче")]
	[Range(0, 4)]
	public int category;

}
