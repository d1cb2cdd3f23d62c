/// <summary>
/// What PlayerSelector.Tops holds for each character.
/// </summary>
[System.Serializable]
public class TableProperties
{
    public int Price;
}
