/*
 * Draws the room map of a base. Each room image is white once its saved Room_N flag is 1 and takes
 * the closed color otherwise. The layout chosen in the inspector decides which closed rooms border
 * an opened one and can be opened next. Those rooms get the open color and their ButtonRoom number
 * set to their own index, and every other room gets -1. RoomActive outlines the selected room, and
 * SetAttack shows or hides rooms from a server array. Every layout reads rooms up to index 9, so
 * room needs at least ten entries, each with ButtonRoom and Outline components.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class PlanBase : MonoBehaviour
{
    [Serializable]
    public class RoomData
    {
        public Image img;
    }
    public RoomData[] room;

    /// <summary>
    /// Each value picks one Type_ method and its fixed links between rooms.
    /// </summary>
    private enum PlanBaseType
    {
        Base_0,
        Base_1,
        Base_2,
        Base_3
    }
    [SerializeField]
    private PlanBaseType planType = default;

    /// <summary>
    /// roomOpen is read by index and must hold at least room.Length entries. Only the string "1"
    /// shows a room, and anything else hides it.
    /// </summary>
    public void SetAttack(JsonData roomOpen)
    {
        for (int a = 0; a < room.Length; a++)
        {
            room[a].img.enabled = roomOpen[a].ToString() == "1";
        }
    }

    /// <summary>
    /// The colors are set first, then the layout pass repaints the rooms that can be opened next.
    /// If the order were swapped, those rooms would fall back to white or the closed color.
    /// </summary>
    public void Set(Color closeColor, Color roomOpenColor)
    {
        for (int a = 0; a < room.Length; a++)
        {
            room[a].img.color = PlayerSave.GetInt("Room_" + a, false) == 1 ? Color.white : closeColor;
        }
        if (planType == PlanBaseType.Base_0)
            Type_0(roomOpenColor);
        if (planType == PlanBaseType.Base_1)
            Type_1(roomOpenColor);
        if (planType == PlanBaseType.Base_2)
            Type_2(roomOpenColor);
        if (planType == PlanBaseType.Base_3)
            Type_3(roomOpenColor);
    }

    /// <summary>
    /// Clears every outline, then outlines one room. -1 leaves all of them clear; any other value
    /// must be a valid room index.
    /// </summary>
    public void RoomActive(int value)
    {
        for (int a = 0; a < room.Length; a++)
        {
            room[a].img.gameObject.GetComponent<Outline>().enabled = false;
        }
        if (value != -1)
        {
            room[value].img.gameObject.GetComponent<Outline>().enabled = true;
        }
    }

    /// <summary>
    /// Links: room 0 leads to 1 and 2, room 2 to 3, 6 and 7, room 3 to 4 and 5, room 7 to 8 and
    /// room 8 to 9. No branch ever offers room 0, so it is the starting room.
    /// </summary>
    void Type_0(Color colorOpen)
    {
        // Every room is reset to not selectable and not outlined before marking, so a room opened
        // since the last call loses its number.
        for (int a = 0; a < room.Length; a++)
        {
            room[a].img.gameObject.GetComponent<ButtonRoom>().number = -1;
            room[a].img.gameObject.GetComponent<Outline>().enabled = false;
        }

        // Example: with Room_0 and Room_2 saved as 1 and the rest 0, rooms 1, 3, 6 and 7 get the
        // open color and their numbers, while 4, 5, 8 and 9 keep -1.
        if (PlayerSave.GetInt("Room_0", false) == 1)
        {
            if (PlayerSave.GetInt("Room_1", false) == 0)
            {
                room[1].img.color = colorOpen;
                room[1].img.gameObject.GetComponent<ButtonRoom>().number = 1;
            }
            if (PlayerSave.GetInt("Room_2", false) == 0)
            {
                room[2].img.color = colorOpen;
                room[2].img.gameObject.GetComponent<ButtonRoom>().number = 2;
            }
        }

        // Only this room's own flag is checked, not whether the room before it is open. A saved 1
        // here offers its neighbours either way.
        if (PlayerSave.GetInt("Room_2", false) == 1)
        {
            if (PlayerSave.GetInt("Room_3", false) == 0)
            {
                room[3].img.color = colorOpen;
                room[3].img.gameObject.GetComponent<ButtonRoom>().number = 3;
            }
            if (PlayerSave.GetInt("Room_6", false) == 0)
            {
                room[6].img.color = colorOpen;
                room[6].img.gameObject.GetComponent<ButtonRoom>().number = 6;
            }
            if (PlayerSave.GetInt("Room_7", false) == 0)
            {
                room[7].img.color = colorOpen;
                room[7].img.gameObject.GetComponent<ButtonRoom>().number = 7;
            }
        }

        if (PlayerSave.GetInt("Room_3", false) == 1)
        {
            if (PlayerSave.GetInt("Room_4", false) == 0)
            {
                room[4].img.color = colorOpen;
                room[4].img.gameObject.GetComponent<ButtonRoom>().number = 4;
            }
            if (PlayerSave.GetInt("Room_5", false) == 0)
            {
                room[5].img.color = colorOpen;
                room[5].img.gameObject.GetComponent<ButtonRoom>().number = 5;
            }
        }
        // Links to a single room test both flags in one condition.
        if (PlayerSave.GetInt("Room_7", false) == 1 && PlayerSave.GetInt("Room_8", false) == 0)
        {
            room[8].img.color = colorOpen;
            room[8].img.gameObject.GetComponent<ButtonRoom>().number = 8;
        }
        if (PlayerSave.GetInt("Room_8", false) == 1 && PlayerSave.GetInt("Room_9", false) == 0)
        {
            room[9].img.color = colorOpen;
            room[9].img.gameObject.GetComponent<ButtonRoom>().number = 9;
        }
    }

    /// <summary>
    /// Links: room 0 leads to 1, 2 and 5, room 2 to 3 and 4, room 1 to 6 and 7, and room 7 to 8 and
    /// 9.
    /// </summary>
    void Type_1(Color colorOpen)
    {
        for (int a = 0; a < room.Length; a++)
        {
            room[a].img.gameObject.GetComponent<ButtonRoom>().number = -1;
            room[a].img.gameObject.GetComponent<Outline>().enabled = false;
        }

        if (PlayerSave.GetInt("Room_0", false) == 1)
        {
            if (PlayerSave.GetInt("Room_1", false) == 0)
            {
                room[1].img.color = colorOpen;
                room[1].img.gameObject.GetComponent<ButtonRoom>().number = 1;
            }
            if (PlayerSave.GetInt("Room_2", false) == 0)
            {
                room[2].img.color = colorOpen;
                room[2].img.gameObject.GetComponent<ButtonRoom>().number = 2;
            }
            if (PlayerSave.GetInt("Room_5", false) == 0)
            {
                room[5].img.color = colorOpen;
                room[5].img.gameObject.GetComponent<ButtonRoom>().number = 5;
            }
        }

        if (PlayerSave.GetInt("Room_2", false) == 1)
        {
            if (PlayerSave.GetInt("Room_3", false) == 0)
            {
                room[3].img.color = colorOpen;
                room[3].img.gameObject.GetComponent<ButtonRoom>().number = 3;
            }
            if (PlayerSave.GetInt("Room_4", false) == 0)
            {
                room[4].img.color = colorOpen;
                room[4].img.gameObject.GetComponent<ButtonRoom>().number = 4;
            }
        }

        // The order of the blocks does not matter, because each one writes only rooms whose own
        // flag is still 0.
        if (PlayerSave.GetInt("Room_1", false) == 1)
        {
            if (PlayerSave.GetInt("Room_6", false) == 0)
            {
                room[6].img.color = colorOpen;
                room[6].img.gameObject.GetComponent<ButtonRoom>().number = 6;
            }
            if (PlayerSave.GetInt("Room_7", false) == 0)
            {
                room[7].img.color = colorOpen;
                room[7].img.gameObject.GetComponent<ButtonRoom>().number = 7;
            }
        }

        // Example: with rooms 0, 1 and 7 open, rooms 2, 5, 6, 8 and 9 are offered.
        if (PlayerSave.GetInt("Room_7", false) == 1)
        {
            if (PlayerSave.GetInt("Room_8", false) == 0)
            {
                room[8].img.color = colorOpen;
                room[8].img.gameObject.GetComponent<ButtonRoom>().number = 8;
            }
            if (PlayerSave.GetInt("Room_9", false) == 0)
            {
                room[9].img.color = colorOpen;
                room[9].img.gameObject.GetComponent<ButtonRoom>().number = 9;
            }
        }
    }

    /// <summary>
    /// Links: room 0 leads to 1, 2, 3 and 4, room 2 to 5 and 7, room 5 to 6, room 7 to 8 and room 8
    /// to 9.
    /// </summary>
    void Type_2(Color colorOpen)
    {
        for (int a = 0; a < room.Length; a++)
        {
            room[a].img.gameObject.GetComponent<ButtonRoom>().number = -1;
            room[a].img.gameObject.GetComponent<Outline>().enabled = false;
        }

        if (PlayerSave.GetInt("Room_0", false) == 1)
        {
            if (PlayerSave.GetInt("Room_1", false) == 0)
            {
                room[1].img.color = colorOpen;
                room[1].img.gameObject.GetComponent<ButtonRoom>().number = 1;
            }
            if (PlayerSave.GetInt("Room_2", false) == 0)
            {
                room[2].img.color = colorOpen;
                room[2].img.gameObject.GetComponent<ButtonRoom>().number = 2;
            }

            if (PlayerSave.GetInt("Room_3", false) == 0)
            {
                room[3].img.color = colorOpen;
                room[3].img.gameObject.GetComponent<ButtonRoom>().number = 3;
            }

            if (PlayerSave.GetInt("Room_4", false) == 0)
            {
                room[4].img.color = colorOpen;
                room[4].img.gameObject.GetComponent<ButtonRoom>().number = 4;
            }
        }

        // Rooms 5 and 7 can only be reached through room 2, even when rooms 1, 3 and 4 are open.
        if (PlayerSave.GetInt("Room_2", false) == 1)
        {
            if (PlayerSave.GetInt("Room_5", false) == 0)
            {
                room[5].img.color = colorOpen;
                room[5].img.gameObject.GetComponent<ButtonRoom>().number = 5;
            }
            if (PlayerSave.GetInt("Room_7", false) == 0)
            {
                room[7].img.color = colorOpen;
                room[7].img.gameObject.GetComponent<ButtonRoom>().number = 7;
            }
        }

        if (PlayerSave.GetInt("Room_5", false) == 1 && PlayerSave.GetInt("Room_6", false) == 0)
        {
            room[6].img.color = colorOpen;
            room[6].img.gameObject.GetComponent<ButtonRoom>().number = 6;
        }

        if (PlayerSave.GetInt("Room_7", false) == 1 && PlayerSave.GetInt("Room_8", false) == 0)
        {
            room[8].img.color = colorOpen;
            room[8].img.gameObject.GetComponent<ButtonRoom>().number = 8;
        }

        // Room 9 needs room 8, which needs room 7, so the chain runs 0, 2, 7, 8, 9.
        if (PlayerSave.GetInt("Room_8", false) == 1 && PlayerSave.GetInt("Room_9", false) == 0)
        {
            room[9].img.color = colorOpen;
            room[9].img.gameObject.GetComponent<ButtonRoom>().number = 9;
        }
    }

    /// <summary>
    /// Links: room 0 leads to 1, 2, 3 and 4, room 1 to 9, room 3 to 5, and room 5 to 6, 7 and 8.
    /// Rooms 2 and 4 lead nowhere.
    /// </summary>
    void Type_3(Color colorOpen)
    {
        for (int a = 0; a < room.Length; a++)
        {
            room[a].img.gameObject.GetComponent<ButtonRoom>().number = -1;
            room[a].img.gameObject.GetComponent<Outline>().enabled = false;
        }

        if (PlayerSave.GetInt("Room_0", false) == 1)
        {
            if (PlayerSave.GetInt("Room_1", false) == 0)
            {
                room[1].img.color = colorOpen;
                room[1].img.gameObject.GetComponent<ButtonRoom>().number = 1;
            }
            if (PlayerSave.GetInt("Room_2", false) == 0)
            {
                room[2].img.color = colorOpen;
                room[2].img.gameObject.GetComponent<ButtonRoom>().number = 2;
            }

            if (PlayerSave.GetInt("Room_3", false) == 0)
            {
                room[3].img.color = colorOpen;
                room[3].img.gameObject.GetComponent<ButtonRoom>().number = 3;
            }

            if (PlayerSave.GetInt("Room_4", false) == 0)
            {
                room[4].img.color = colorOpen;
                room[4].img.gameObject.GetComponent<ButtonRoom>().number = 4;
            }
        }

        // Here room 9 hangs directly off room 1 instead of ending a chain.
        if (PlayerSave.GetInt("Room_1", false) == 1 && PlayerSave.GetInt("Room_9", false) == 0)
        {
            room[9].img.color = colorOpen;
            room[9].img.gameObject.GetComponent<ButtonRoom>().number = 9;
        }

        if (PlayerSave.GetInt("Room_3", false) == 1 && PlayerSave.GetInt("Room_5", false) == 0)
        {
            room[5].img.color = colorOpen;
            room[5].img.gameObject.GetComponent<ButtonRoom>().number = 5;
        }

        // Example: with rooms 0, 3 and 5 open, rooms 1, 2, 4, 6, 7 and 8 are offered, and room 9
        // waits for room 1.
        if (PlayerSave.GetInt("Room_5", false) == 1)
        {
            if (PlayerSave.GetInt("Room_6", false) == 0)
            {
                room[6].img.color = colorOpen;
                room[6].img.gameObject.GetComponent<ButtonRoom>().number = 6;
            }
            if (PlayerSave.GetInt("Room_7", false) == 0)
            {
                room[7].img.color = colorOpen;
                room[7].img.gameObject.GetComponent<ButtonRoom>().number = 7;
            }
            if (PlayerSave.GetInt("Room_8", false) == 0)
            {
                room[8].img.color = colorOpen;
                room[8].img.gameObject.GetComponent<ButtonRoom>().number = 8;
            }
        }
    }
}
