/// <summary>
/// Room-opening materials: each value is the material's cell in the room inventory (cells 0-3 hold
/// the key cards), and its name is the item name in the inventory save key.
/// </summary>
public enum IDItem
{
    Iron = 4,
    PowerUnit = 5,
    MagnetoCoil = 6,
    Nitrogen = 7
}
