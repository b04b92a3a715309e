/*
 * Holds global references to the scene's core components, the selected player and the main camera
 * in static fields, plus shared gameplay constants. Other scripts can reach the UI, Status,
 * Resources, Tutorial and Events components through Engine without looking them up. Awake fills
 * every reference from components on the same GameObject. It activates the player prefab whose
 * index is saved under the "playerId" preference.
 */
using UnityEngine;

namespace GameEngine
{
    /// <summary>
    /// The negative execution order makes this Awake run before scripts with the default order, so
    /// their Awake and OnEnable can already read the static fields.
    /// </summary>
    [DefaultExecutionOrder(-2500)]
    public class Engine : MonoBehaviour
    {
        public const float ENEMY_LOGIC_DELAY = 0.7f;
        public const float ENEMY_MAX_PLAYER_RANGE = 80f;
        public const int LAYER_MAP = 9;
        public const int LAYER_SHOOTABLE = 11;
        public const int LAYER_GROUND = 13;
        public const int LAYER_DEFAULT = 0;
        public const float CHANGE_MONEY_TIME = 2f;

        public static UI UI;
        public static Status Status;
        public static Resources Resources;
        public static Tutorial Tutorial;
        public static Events Events;
        public static PlayerBase player;
        public static Transform playerTransfrom;
        public static Camera camera;
        public static Transform cameraTransform;
        public static CameraBehaviour cameraScript;
        public static int playerId;
        public static bool isSecondLoadWeapon;

        void Awake()
        {
            UI = GetComponent<UI>();
            Status = GetComponent<Status>();
            Resources = GetComponent<Resources>();
            Tutorial = GetComponent<Tutorial>();
            Events = GetComponent<Events>();
            // GetInt returns 0 when the key is missing, so by default the first entry of
            // Resources.players is used. Resources must be assigned above before this line.
            player = Resources.players[PlayerPrefs.GetInt("playerId")].GetComponent<PlayerBase>();
            playerTransfrom = player.transform;
            player.gameObject.SetActive(true);
            camera = Camera.main;
            cameraTransform = camera.transform;
            cameraScript = player.GetComponent<CameraBehaviour>();
            playerId = PlayerPrefs.GetInt("playerId");
            // The key carries the player index, so playerId 3 reads "isSecondLoadWeapon3" and each
            // player keeps a separate flag.
            isSecondLoadWeapon = PlayerPrefsUtility.GetBool("isSecondLoadWeapon" + playerId.ToString(), false);
            DraveLio.ADManager.Initialize();
        }
    }
}
