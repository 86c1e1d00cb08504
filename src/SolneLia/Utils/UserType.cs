namespace SolneLia.Utils
{
    /// <summary>USERS.USER_TYPE, as StaticReferenceId UserTypes lists them.</summary>
    public enum UserType
    {
        OPTOMETRIST = 1,
        DISPENSER = 2
    }

    /// <summary>QOH_AUDIT.TYPE of a stock arrival (StaticReferenceId InventoryMovementTypes 9).</summary>
    public enum StockTransaction
    {
        Arrived = 9
    }
}
