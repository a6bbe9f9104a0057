namespace QBFC12Lib {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Type of bank account.
    /// </summary>
    /// <remarks>
    /// Can be one of the following: AccountsPayable AccountsReceivable Bank CostOfGoodsSold CreditCard Equity Expense FixedAsset Income LongTermLiability NonPosting OtherAsset OtherCurrentAsset OtherCurrentLiability OtherExpense OtherIncome
    /// </remarks>
    [TypeIdentifierAttribute("7bb6e3d2-f8f6-4509-84e2-62c95d444e35", "QBFC12Lib.ENAccountType")]
    public enum ENAccountType {
        /// <summary>
        /// This numbering starts at 0, one lower than the AccountType model enum.
        /// </summary>
        atAccountsPayable = 0,
        atAccountsReceivable = 1,
        atBank = 2,
        atCostOfGoodsSold = 3,
        atCreditCard = 4,
        atEquity = 5,
        atExpense = 6,
        atFixedAsset = 7,
        atIncome = 8,
        atLongTermLiability = 9,
        atNonPosting = 10,
        atOtherAsset = 11,
        atOtherCurrentAsset = 12,
        atOtherCurrentLiability = 13,
        atOtherExpense = 14,
        atOtherIncome = 15,
    }
    
    /// <summary>
    /// Transaction's billable status 
    /// </summary>
    /// <remarks>
    /// Can be one of the following: BillingStatusBillable BillingStatusNotBillable BillingStatusHasBeenBilled
    /// </remarks>
    [TypeIdentifierAttribute("7bb6e3d2-f8f6-4509-84e2-62c95d444e35", "QBFC12Lib.ENBillableStatus")]
    public enum ENBillableStatus {
        /// <summary>
        /// Billable status of a transaction, with bsBillable as 0.
        /// </summary>
        bsBillable = 0,
        bsNotBillable = 1,
        bsHasBeenBilled = 2,
    }
    
    /// <summary>
    /// Type of connection that can be used by QB Desktop application 
    /// </summary>
    /// <remarks>
    /// Can be one of the following: ctLocalQBD ctRemoteQBD ctLocalQBDLaunchUI ctRemoteQBOE
    /// </remarks>
    [TypeIdentifierAttribute("7bb6e3d2-f8f6-4509-84e2-62c95d444e35", "QBFC12Lib.ENConnectionType")]
    public enum ENConnectionType {
        /// <summary>
        /// The numbers from 0 to 4 match ConnectionType.
        /// </summary>
        ctUnknown = 0,
        ctLocalQBD = 1,
        ctRemoteQBD = 2,
        ctLocalQBDLaunchUI = 3,
        ctRemoteQBOE = 4,
    }
    
    /// <summary>
    /// Determines how an application's QB company file will be opened as part of BeginSession method 
    /// </summary>
    /// <remarks>
    /// Can be one of the following: omSingleUser omMultiUser omDontCare
    /// </remarks>
    [TypeIdentifierAttribute("7bb6e3d2-f8f6-4509-84e2-62c95d444e35", "QBFC12Lib.ENOpenMode")]
    public enum ENOpenMode {
        /// <summary>
        /// How the company file is opened when a session begins.
        /// </summary>
        omSingleUser = 0,
        omMultiUser = 1,
        omDontCare = 2,
    }
    
    /// <summary>
    /// Indicates an application's use of any data that qualifies as PII (personally identifiable information).  This is a required preference for applications that intend to do so. 
    /// </summary>
    /// <remarks>
    /// Can be one of the following: pdptRequired pdptOptional pdptNotNeeded
    /// </remarks>
    [TypeIdentifierAttribute("7bb6e3d2-f8f6-4509-84e2-62c95d444e35", "QBFC12Lib.ENPersonalDataPrefType")]
    public enum ENPersonalDataPrefType {
        /// <summary>
        /// This enum starts at 1, so a default or zero value is not a member.
        /// </summary>
        pdptRequired = 1,
        pdptOptional = 2,
        pdptNotNeeded = 3,
    }
    
    /// <summary>
    /// Error mode on a Missing Request 
    /// </summary>
    /// <remarks>
    /// Can be one of the following: roeStop roeContinue roeRollback
    /// </remarks>
    [TypeIdentifierAttribute("7bb6e3d2-f8f6-4509-84e2-62c95d444e35", "QBFC12Lib.ENRqOnError")]
    public enum ENRqOnError {
        /// <summary>
        /// Sets what happens to the remaining requests in a set when one fails.
        /// </summary>
        roeStop = 0,
        roeContinue = 1,
        roeRollback = 2,
    }
    
    /// <summary>
    /// Indicates whether an application's use of any unattended mode features is required or optional. 
    /// </summary>
    /// <remarks>
    /// Can be one of the following: umptRequired umptOptional
    /// </remarks>
    [TypeIdentifierAttribute("7bb6e3d2-f8f6-4509-84e2-62c95d444e35", "QBFC12Lib.ENUnattendedModePrefType")]
    public enum ENUnattendedModePrefType {
        /// <summary>
        /// This enum also starts at 1, so zero is not a valid member.
        /// </summary>
        umptRequired = 1,
        umptOptional = 2,
    }
    
    /// <summary>
    /// 0 means "not set", which is different from 2, "do not use time data".
    /// </summary>
    [TypeIdentifierAttribute("7bb6e3d2-f8f6-4509-84e2-62c95d444e35", "QBFC12Lib.ENUseTimeDataToCreatePaychecks")]
    public enum ENUseTimeDataToCreatePaychecks {
        utdtcpNotSet = 0,
        utdtcpUseTimeData = 1,
        utdtcpDoNotUseTimeData = 2,
    }
    
    /// <summary>
    /// Metadata query. Default == mdNoMetaData 
    /// </summary>
    /// <remarks>
    /// Can be one of the following: mdNoMetaData mdMetaDataOnly mdMetaDataAndResponseData
    /// </remarks>
    [TypeIdentifierAttribute("7bb6e3d2-f8f6-4509-84e2-62c95d444e35", "QBFC12Lib.ENmetaData")]
    public enum ENmetaData {
        /// <summary>
        /// mdNoMetaData (0) is the default, as the summary above says.
        /// </summary>
        mdNoMetaData = 0,
        mdMetaDataOnly = 1,
        mdMetaDataAndResponseData = 2,
    }
}
