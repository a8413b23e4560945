namespace Bralerio.Shared.VMGold.MI
{
    /// <summary>
    /// The MI transactions; each name is also its master table's name.
    /// </summary>
    public enum MITransaction
    {
        InsurerPolicy,
        PremiumDeposit,
        CommissionReceipts,
        CommissionRecovery,
        InsurerUlipWithdrawal,
        InsurerUlipAdjustment,
        InsurerUlipSwitching,
        InsurerUlipTopUp
    }

    /// <summary>
    /// The look-ups that the look-up bridge answers.
    /// </summary>
    public enum MILookUpType
    {
        InsurerPolicyDue
    }
}
