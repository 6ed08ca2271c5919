using System;

// The game's own enums. Where a value is used as an index or parsed from data, the order/names follow that use.

// Same order as LEVEL.Level_Strings (the value indexes it).
public enum Level { LoadFirst, SplashScreens, MainMenu, About, Options, Store, EquipItems, Hunting, ShootingGallery, BetMenu, DuckHunt }

public enum Menu { None, Loading }

// A flag mask: QuestManager.GetQuests matches any of the combined states. Saved by name.
[Flags]
public enum QuestState { hidden = 1, available = 2, accepted = 4, completed = 8, active = available | accepted }

// Each value indexes Sound.StandardSounds; NoSound plays nothing.
public enum Sounds { NoSound = -1, Disabled = 0, Purchase = 1 }

// Order is used for sorting: common < uncommon < rare. Parsed from the data's "Rarity".
public enum Rarity { common, uncommon, rare }

// None, then the eight directions counter-clockwise from right (INPUT maps the swipe angle to 1..8).
public enum swipeDirections { None = 0, toRight, toUpRight, toUp, toUpLeft, toLeft, toDownLeft, toDown, toDownRight }

public enum ddCharState { Idle, DoingTask }

// Animator state names (matched by name) plus unset.
public enum ddCharAnims { unset, Idle, Walk, Run, Emote }

public enum TaskEmoteSelectionType { random, cycle }

public enum ClothingType { hat, upperBody, lowerBody }

public enum WeaponType { none, Rifle, Pistol, Shotgun, Crossbow, Bow, Ammo }

// Names form the data keys "<type> Upgrade Amount/Costs".
public enum WeaponUpgradeTypes { clip, damage, recoil, scope, stability }

public enum ProjectileType { _22, _30, _45, arrow, bolt, slug, shot }

// Ordered from worst to best hit: AnimalKillData compares "better" by the value.
public enum AnimalHitLocations { any, body, lungs, heart }

// The first five index DuckFX.WhatFXAreActiveList / FXList (fire, electrify, spice, ice, fart);
// chain lightning is the electric effect (index 1). Names match the data's "Duck Call Type" and the HUD child names.
public enum DuckBoostFXType { Fire, ChainLightning, Electric = ChainLightning, Spice, IceShot, Fart, FreezeTime, Explosion, ScoreX2, NoReload, Max }

public enum MissionType { Normal, useObjectives, survival, timeTrial }

public enum RegionTypes { Region1, Region2, Region3 }

// none is first (AnimalAi skips it when looking for antler meshes).
public enum AntlerTypes { none, normal, small, trophy }

public enum AchievementType { standard }

// Indexes AUDIO.Audio_Clips.
public enum AudioClips { NotActive, Select }

// RG_PopUp indexes its screens with the value; NONE hides them all.
public enum OBJSTATE { NONE = -1, CreateAcc = 0, AccountInfo = 1, WelCome = 2, SinglePopup = 3, EnterName = 4, SelectMap = 5, FriendsList = 6 }

public enum GroundTypes { Rock, Grass, Dirt, DryGrass, Snow }

public enum HttpVerb { GET }

public class HitLocation
{
	// Indexes AnimalData.FootstepSFXList.
	public enum GroundType { Rock, Grass, Dirt, DryGrass, Snow }
}
