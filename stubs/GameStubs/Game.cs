// Stand-in for the fishing game's own classes (in the game they derive from FishNet's NetworkBehaviour),
// with the names and signatures of ../shared/game-api.md and plain bodies, just enough for the plug-in's
// patches to run. The methods the plug-in patches are kept from inlining, so that the patches take hold.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FishNet.Object.Synchronizing;
using UnityEngine;
using UnityEngine.InputSystem;

public enum BossType { None, MiniBoss, Boss }

public enum Rarity { Default, Common, Rare, Legendary }

public class ItemSkin
{
    public string Name;
    public Rarity Rarity;
}

public class SkinPreset
{
    public SkinPreset(params ItemSkin[] skins)
    {
        Skins = skins;
    }

    public IReadOnlyList<ItemSkin> Skins { get; }

    /// <summary>A random skin of that rarity; the first skin if the preset has none.</summary>
    public byte GetRandomSkinIndex(Rarity rarity)
    {
        List<byte> matching = new List<byte>();
        for (int i = 0; i < Skins.Count; i++) if (Skins[i].Rarity == rarity) matching.Add((byte)i);
        return matching.Count > 0 ? matching[Random.Range(0, matching.Count)] : (byte)0;
    }
}

public class Item : MonoBehaviour
{
    public byte ID;
    public SkinPreset SkinPreset;

    public virtual Mesh DripMesh { get { return null; } }

    public virtual string GetName()
    {
        return name;
    }

    internal void PutOnBait(Bait bait)
    {
        bait.ItemOnBait = this;
        InitializeBait(bait.FishingRod);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitializeBait(FishingRod rod) { }
}

public class Creature : Item
{
    public BossType BossType;
    public float BossHpMultiplier = 1f;
    // Public in the game too, where the plug-in looks it up as non-public.
    public SyncVar<bool> _isDrip;

    public bool IsDrip { get { return _isDrip.Value; } }

    public void SetDrip()
    {
        _isDrip.Value = true;
    }

    // Each creature, a copy of a prefab too, has a drip flag of its own.
    private void Awake()
    {
        _isDrip = new SyncVar<bool>();
    }
}

/// <summary>The inputs that reached the game, in order, for the host to read.</summary>
public static class GameInputs
{
    public static readonly List<string> Ran = new List<string>();
}

public class FishingRod : Item
{
    public Bait Bait;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PrimaryInput(InputAction.CallbackContext context) { GameInputs.Ran.Add("FishingRod.PrimaryInput"); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SecondaryInput(InputAction.CallbackContext context) { GameInputs.Ran.Add("FishingRod.SecondaryInput"); }
}

public class Bait : MonoBehaviour
{
    public Item ItemOnBait;
    public FishingRod FishingRod;
}

public class Fishable
{
    public Item ItemToSpawn;
}

public class ItemInfoWeight
{
    public ItemInfoWeight(Fishable fishable, float weight)
    {
        Fishable = fishable;
        Weight = weight;
    }

    public Fishable Fishable { get; }
    public float Weight { get; }
}

public class CreatureManager : MonoBehaviour
{
    public static CreatureManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>Makes the creature from its prefab and puts it on the bait.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HookItem(Item itemPrefab, Bait bait)
    {
        Instantiate(itemPrefab).PutOnBait(bait);
    }

    /// <summary>Picks one by weight; null from an empty list.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Fishable GetRandomItem(Vector3 position, List<ItemInfoWeight> weights)
    {
        float total = 0f;
        foreach (ItemInfoWeight w in weights) total += w.Weight;
        float roll = Random.Range(0f, total);
        foreach (ItemInfoWeight w in weights)
        {
            if (roll < w.Weight) return w.Fishable;
            roll -= w.Weight;
        }
        return weights.Count > 0 ? weights[weights.Count - 1].Fishable : null;
    }
}

public class Boat : MonoBehaviour
{
    public SkinPreset SkinPreset;
}

public class BoatManager : MonoBehaviour
{
    public static Boat Boat;
}

public class GameInfo : MonoBehaviour
{
    private static Dictionary<byte, Item> _allItems = new Dictionary<byte, Item>();
}

public class SlotMachine : MonoBehaviour
{
    /// <summary>The item ID that stands for the boat in a spin.</summary>
    public const byte BoatID = 255;
    public static Item[] AvailableItems = new Item[0];
    public static bool ExcludeBoat;

    /// <summary>The last spin shown, for the host to read.</summary>
    public static byte[] ShownItemIDs, ShownItemSkins;
    public static byte ShownRolled;

    /// <summary>Shows a spin of ten slots and grants the slot at index rolled.</summary>
    public static void Roll(Player roller, byte[] itemIDs, byte[] itemSkins, byte rolled)
    {
        ShownItemIDs = itemIDs;
        ShownItemSkins = itemSkins;
        ShownRolled = rolled;
    }
}

public class SlotMachineManager : MonoBehaviour
{
    /// <summary>Ten random slots of the available items and the boat, with Common skins.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void RollRandom(Player roller)
    {
        int choices = SlotMachine.AvailableItems.Length + (SlotMachine.ExcludeBoat ? 0 : 1);
        byte[] itemIDs = new byte[10], itemSkins = new byte[10];
        for (int i = 0; i < 10; i++)
        {
            int pick = Random.Range(0, choices);
            bool boat = pick == SlotMachine.AvailableItems.Length;
            itemIDs[i] = boat ? SlotMachine.BoatID : SlotMachine.AvailableItems[pick].ID;
            itemSkins[i] = (boat ? BoatManager.Boat.SkinPreset : SlotMachine.AvailableItems[pick].SkinPreset).GetRandomSkinIndex(Rarity.Common);
        }
        SlotMachine.Roll(roller, itemIDs, itemSkins, (byte)Random.Range(0, 10));
    }
}

public class Player : MonoBehaviour { }

public class PlayerCamera : MonoBehaviour
{
    private static bool _mouseUnlocked;

    /// <summary>The camera keeps the cursor captured unless the mouse was freed.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        Cursor.visible = _mouseUnlocked;
        Cursor.lockState = _mouseUnlocked ? CursorLockMode.None : CursorLockMode.Locked;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MouseInput() { GameInputs.Ran.Add("PlayerCamera.MouseInput"); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ToggleMouse(bool unlock)
    {
        _mouseUnlocked = unlock;
    }
}

public class PlayerInventory : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ScrollSlotInput(InputAction.CallbackContext context) { GameInputs.Ran.Add("PlayerInventory.ScrollSlotInput"); }
}

public class PlayerHolding : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PrimaryInput(InputAction.CallbackContext context) { GameInputs.Ran.Add("PlayerHolding.PrimaryInput"); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SecondaryInput(InputAction.CallbackContext context) { GameInputs.Ran.Add("PlayerHolding.SecondaryInput"); }
}

public class PlayerPunching : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PunchInput(InputAction.CallbackContext context) { GameInputs.Ran.Add("PlayerPunching.PunchInput"); }
}
