/*
 * Tracks which input device slot drives each of the two players, plus the players' display names,
 * in static fields that the movement and cloaking scripts read directly. OnEnable resets that
 * shared state, and Update then registers gamepads as their "Fire1" button is pressed. The first
 * gamepad takes player 1 and leaves the keyboard to player 2; a second gamepad takes player 2. The
 * key lookup methods give each player a half of the keyboard, and SwapPlayers exchanges both the
 * device slots and those key halves together.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Stores and controls player 1/2 controller configurations and their openning response behaviours
/// </summary>
public class ControllerManager : MonoBehaviour
{
    /// <summary>
    /// Player name stored from the main menu
    /// </summary>
    public static string player1Name = "Player 1";

    /// <summary>
    /// Player name stored from the main menu
    /// </summary>
    public static string player2Name = "Player 2";

    /// <summary>
    /// 2 = allowed to have 2 players. Used mostly for debugging for now.
    /// </summary>
    static int maxControllerNum = 2;

    /// <summary>
    /// Other scripts pass these slots to Sinput calls only while ControllersConnected is true;
    /// otherwise they fall back to the key lookups below.
    /// </summary>
    public static SinputSystems.InputDeviceSlot Player1;

    public static SinputSystems.InputDeviceSlot Player2;

    /// <summary>
    /// These UI groups are switched on and off as controllers register, so the on-screen control
    /// hints match the current assignment.
    /// </summary>
    public GameObject LeftType1KeyboardControls;

    public GameObject LeftControllerControls;

    public GameObject RightType2KeyboardControls;

    public GameObject RightType1KeyboardControls;

    public GameObject RightControllerControls;

    public TMP_InputField player1NameInput;

    public TMP_InputField player2NameInput;

    /// <summary>
    /// Tracks how many controllers are connected
    /// </summary>
    static int controllersConnected;

    AudioSource audioSource;

    /// <summary>
    /// When true, player 1 is given the right-hand keys (i/j/k/l, backspace) and player 2 the
    /// left-hand keys (w/a/s/d, space).
    /// </summary>
    static bool sidesSwitched;

    /// <summary>
    /// Every static field is reset here, so controllers registered and swaps made while a previous
    /// instance was enabled do not carry over.
    /// </summary>
    private void OnEnable()
    {
        audioSource = GetComponent<AudioSource>();

        controllersConnected = 0;
        Player1 = new SinputSystems.InputDeviceSlot();
        Player2 = new SinputSystems.InputDeviceSlot();
        sidesSwitched = false;
    }

    /// <summary>
    /// The number is remapped first. For example, with sides switched, player 1 becomes 2 and gets
    /// "i". Any number that is not 1 after remapping, such as 3, also gets the right-hand key.
    /// </summary>
    public static string getPlayerUpKey(int playerNumber)
    {
        if(sidesSwitched && playerNumber == 1)
        {
            playerNumber = 2;
        }
        else if(sidesSwitched && playerNumber == 2)
        {
            playerNumber = 1;
        }

        if (playerNumber == 1)
        {
            return "w";
        }
        else
        {
            return "i";
        }
    }

    public static string getPlayerDownKey(int playerNumber)
    {
        if (sidesSwitched && playerNumber == 1)
        {
            playerNumber = 2;
        }
        else if (sidesSwitched && playerNumber == 2)
        {
            playerNumber = 1;
        }

        if (playerNumber == 1)
        {
            return "s";
        }
        else
        {
            return "k";
        }
    }

    public static string getPlayerLeftKey(int playerNumber)
    {
        if (sidesSwitched && playerNumber == 1)
        {
            playerNumber = 2;
        }
        else if (sidesSwitched && playerNumber == 2)
        {
            playerNumber = 1;
        }

        if (playerNumber == 1)
        {
            return "a";
        }
        else
        {
            return "j";
        }
    }

    public static string getPlayerRightKey(int playerNumber)
    {
        if (sidesSwitched && playerNumber == 1)
        {
            playerNumber = 2;
        }
        else if (sidesSwitched && playerNumber == 2)
        {
            playerNumber = 1;
        }

        if (playerNumber == 1)
        {
            return "d";
        }
        else
        {
            return "l";
        }
    }

    public static string getPlayerFireKey(int playerNumber)
    {
        if (sidesSwitched && playerNumber == 1)
        {
            playerNumber = 2;
        }
        else if (sidesSwitched && playerNumber == 2)
        {
            playerNumber = 1;
        }
        if (playerNumber == 1)
        {
            return "space";
        }
        else
        {
            return "backspace";
        }
    }

    /// <summary>
    /// A single registered gamepad is enough to switch both players to Sinput input, including the
    /// player who is left on the keyboard slot.
    /// </summary>
    public static bool ControllersConnected()
    {
        if (controllersConnected == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Swapping twice restores the original slots and key halves, because the flag is toggled each
    /// time.
    /// </summary>
    public static void SwapPlayers()
    {
        SinputSystems.InputDeviceSlot temp = Player1;
        Player1 = Player2;
        Player2 = temp;

        if (sidesSwitched)
        {
            sidesSwitched = false;
        }
        else
        {
            sidesSwitched = true;
        }
    }

    private void Update()
    {
        //Register a newly pressing controller
        if (Sinput.GetButtonDown("Fire1"))
        {
            SinputSystems.InputDeviceSlot triggeredDeviceSlot = Sinput.GetSlotPress("Fire1");

            // Once two controllers are registered, further presses are ignored.
            if (maxControllerNum == controllersConnected)
            {
                return;
            }

            // Presses from the keyboard are never counted as a new controller.
            if (triggeredDeviceSlot == SinputSystems.InputDeviceSlot.keyboard || triggeredDeviceSlot == SinputSystems.InputDeviceSlot.keyboardAndMouse)
            {
                return;
            }

            // A press from a slot that already belongs to a player is skipped, so pressing the
            // same pad again cannot register it twice.
            if (!ControllerCheck())
            {
                controllersConnected++;

                if (controllersConnected == 1)
                {
                    AssignControllerKeyboardConfig(triggeredDeviceSlot);
                    audioSource.Play();
                }
                else
                {
                    AssignDoubleControllerConfig(triggeredDeviceSlot);
                    audioSource.Play();
                }
            }
        }
    }

    /// <summary>
    /// Re-reads the slot that pressed "Fire1" this frame and compares it with both assigned slots.
    /// </summary>
    bool ControllerCheck()
    {
        if (Sinput.GetSlotPress("Fire1") == Player1 || Sinput.GetSlotPress("Fire1") == Player2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Control for setting up the keyboard and controller options for the very first controller input received. The first controller gets player 1 and the keyboard is given to player 2
    /// </summary>
    void AssignControllerKeyboardConfig(SinputSystems.InputDeviceSlot triggeredDeviceSlot)
    {
        // Player 2 is explicitly given the keyboard slot, which the second gamepad later replaces.
        Player1 = triggeredDeviceSlot;
        Player2 = SinputSystems.InputDeviceSlot.keyboard;

        LeftType1KeyboardControls.SetActive(false);
        LeftControllerControls.SetActive(true);

        RightType2KeyboardControls.SetActive(false);
        RightType1KeyboardControls.SetActive(true);
    }

    /// <summary>
    /// Assigns the controller for player 2. This runs when a second controller is pressed
    /// </summary>
    void AssignDoubleControllerConfig(SinputSystems.InputDeviceSlot triggeredDeviceSlot)
    {
        // Only player 2 changes; player 1 keeps the first gamepad.
        Player2 = triggeredDeviceSlot;

        RightType1KeyboardControls.SetActive(false);
        RightControllerControls.SetActive(true);
    }

    /// <summary>
    /// Both names are read together, trimmed, and replaced with their defaults if they are blank or
    /// contain only spaces.
    /// </summary>
    public void OnEndPlayerNameEdit()
    {
        player1Name = player1NameInput.text;
        player2Name = player2NameInput.text;

        //Wipe spaces
        player1Name = player1Name.Trim();
        player2Name = player2Name.Trim();

        //Player names are default "Player 1" if left empty
        if (player1Name == string.Empty)
        {
            player1Name = "Player 1";
        }

        if (player2Name == string.Empty)
        {
            player2Name = "Player 2";
        }
    }
}
