/*
 * Defines the enums and serializable structs that GAME_MANAGER exposes as inspector fields.
 * Because they are structs, fields such as worm or input are changed in place through the
 * manager's own fields. Copying one out, as StartGame does with a WormStat, gives an independent
 * copy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// GAME_JOYSTICK declares its own nested Type, which hides this one inside that class.
/// </summary>
[System.Serializable]
public enum Type { victim, gunslinger }
[System.Serializable]
public enum wormType { juvinile, longing, spike }

[System.Serializable]
public struct WormStat
{
    public string name;
    public wormType myType;
    public Color col;

    public float startingMass;
    public float maximumMass;
    public float startingLength;
    public float maxLength;
    public int maxHull;
    /// <summary>
    /// The Range attributes only bound the inspector sliders; values set in code are not checked.
    /// </summary>
    [Range(0.01f, 0.15f)]
    public float growthRate;
    [Range(0f, 3f)]
    public float speed;
    [Range(0.7f, 2f)]
    public float jumpPower;

}

[System.Serializable]
public struct WormManager
{
    public List<Transform> segments;
    public GameObject segment;
    public GameObject wormieLeader;
    public GameObject wormHeight;
    public GameObject wormSwell;
    public bool stiff;
    public Vector3 groundData;
    public LayerMask groundMask;
}

[System.Serializable]
public struct InputManager
{
    /// <summary>
    /// h and f hold the joystick axes, pitch and lastPitch hold two tilt readings 0.1 s apart, and
    /// acceleration holds their absolute difference.
    /// </summary>
    public float h, f, pitch, lastPitch, acceleration;
    public float fireRate, nextFire;
    public bool jumping, airControl;
}

[System.Serializable]
public struct CameraManager
{
    public Transform camHolder, camRot, gameCam;
    public float screenShake;
}

[System.Serializable]
public struct UIManager
{
    public GameObject menu;
    public GameObject game;
    public GameObject death;
    public GameObject menu_main;
    public GameObject menu_pick;
    public GameObject menu_options;
    public GameObject backButton;
    public Text Score;
    public Text Health;
    public Text jumpTex;
    public Text powerTex;

    public Image joystick;

}

public enum GameState { Menu, Play, Death }

[System.Serializable]
public struct Prefabs
{
    public GameObject breach, landing, blood, wormBlood, wormDeath, foot_victim, horse_victim;
}

[System.Serializable]
public struct AudioManager
{
    public AudioSource breach, landing;
    public List<AudioSource> roars, hurts, buildingD;
}
