namespace PelreRio.Models.Card.Prisma
{
    /// <summary>
    /// Reason codes for a card status change, with upper case names.
    /// </summary>
    public enum CardStatusChangeReasonType
    {
        LOST,

        STOLEN,

        ISSUER_INTERNAL_REASON
    }

    /// <summary>
    /// Card states with upper case names, ACTIVE being the default.
    /// </summary>
    public enum CardStatusType
    {
        ACTIVE,

        SUSPENDED,

        BLOCKED
    }
}
