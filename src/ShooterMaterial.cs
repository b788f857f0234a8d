/*
 * Describes one shooter material option by its ID, name, description, price category, linked
 * achievement and unlock flags.
 */
using UnityEngine;

public class ShooterMaterial
{
    /// <summary>
    /// Every material starts locked until this is cleared.
    /// </summary>
    public bool Locked { get; set; } = true;
    public string ID { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public bool AdditionalObject { get; set; }
    public int PriceCategory { get; set; }
    public string AchievementID { get; set; }
    public bool NonConsumableUnlock { get; set; }
}
