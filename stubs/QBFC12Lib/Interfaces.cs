// Stands in for the QBFC12 interop interfaces that Evtalix.QuickBooks.Services/src/QBFC12Lib does not
// declare: only the members the services call. They are implemented by the in-memory QBSessionManager.
using System;

namespace QBFC12Lib
{
    public interface IQBBase { }

    public interface IBasicPropertyType { }

    public interface IBSTRList
    {
        void Add(string value);
        int Count { get; }
        string GetAt(int index);
    }

    public interface IAttributesRqSet
    {
        ENRqOnError OnError { set; }
    }

    /// <summary>
    /// Real QBFC's IMsgSetRequest also has members such as ToXMLString and ClearRequests; code that
    /// calls them does not compile against this interface.
    /// </summary>
    public interface IMsgSetRequest
    {
        IAttributesRqSet Attributes { get; }
        IHostQuery AppendHostQueryRq();
        IAccountAdd AppendAccountAddRq();
        ICustomerAdd AppendCustomerAddRq();
        ICustomerMod AppendCustomerModRq();
        IEmployeeAdd AppendEmployeeAddRq();
        IEmployeeMod AppendEmployeeModRq();
        IVendorAdd AppendVendorAddRq();
        IVendorMod AppendVendorModRq();
        IOtherNameAdd AppendOtherNameAddRq();
        IOtherNameMod AppendOtherNameModRq();
        IItemServiceAdd AppendItemServiceAddRq();
        ITimeTrackingAdd AppendTimeTrackingAddRq();
        IAccountQuery AppendAccountQueryRq();
        ICustomerQuery AppendCustomerQueryRq();
        IEmployeeQuery AppendEmployeeQueryRq();
        IVendorQuery AppendVendorQueryRq();
        IOtherNameQuery AppendOtherNameQueryRq();
        IItemQuery AppendItemQueryRq();
        ITimeTrackingQuery AppendTimeTrackingQueryRq();
    }

    public interface IHostQuery : IQBBase { }

    public interface IHostRet : IQBBase
    {
        IBSTRList SupportedQBXMLVersionList { get; }
    }

    public interface IAccountQuery : IQBBase
    {
        IORAccountListQuery ORAccountListQuery { get; }
    }

    public interface IORAccountListQuery : IQBBase
    {
        IAccountListFilter AccountListFilter { get; }
    }

    public interface ICustomerQuery : IQBBase
    {
        IORCustomerListQuery ORCustomerListQuery { get; }
    }

    public interface IEmployeeQuery : IQBBase
    {
        IORListQuery ORListQuery { get; }
    }

    /// <summary>
    /// IVendorQuery, IOtherNameQuery and ITimeTrackingQuery declare no members here, so no filter
    /// can be set on them; real QBFC gives these queries filter properties.
    /// </summary>
    public interface IVendorQuery : IQBBase { }

    public interface IOtherNameQuery : IQBBase { }

    public interface IItemQuery : IQBBase
    {
        IORListQuery ORListQuery { get; }
    }

    public interface ITimeTrackingQuery : IQBBase { }

    public interface IListFilter : IQBBase
    {
        IQBENActiveStatusType ActiveStatus { get; }
    }

    public interface ICustomerListFilter : IQBBase
    {
        IQBENActiveStatusType ActiveStatus { get; }
    }

    public interface IAccountListFilter : IQBBase
    {
        IQBENActiveStatusType ActiveStatus { get; }
    }

    public interface IAccountRetList : IQBBase
    {
        int Count { get; }
        IAccountRet GetAt(int index);
    }

    public interface ICustomerRetList : IQBBase
    {
        int Count { get; }
        ICustomerRet GetAt(int index);
    }

    public interface IEmployeeRetList : IQBBase
    {
        int Count { get; }
        IEmployeeRet GetAt(int index);
    }

    public interface IAddress : IQBBase
    {
        IQBStringType Addr1 { get; }
        IQBStringType Addr2 { get; }
        IQBStringType Addr3 { get; }
        IQBStringType Addr4 { get; }
        IQBStringType Addr5 { get; }
        IQBStringType City { get; }
        IQBStringType State { get; }
        IQBStringType PostalCode { get; }
        IQBStringType Country { get; }
    }

    public interface ICustomerRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBDateTimeType TimeCreated { get; }
        IQBDateTimeType TimeModified { get; }
        IQBStringType EditSequence { get; }
        IQBStringType FullName { get; }
        IQBBoolType IsActive { get; }
        IQBStringType CompanyName { get; }
        IAddress BillAddress { get; }
        IAddress ShipAddress { get; }
        IQBStringType Phone { get; }
        IQBStringType AltPhone { get; }
        IQBStringType Fax { get; }
        IQBStringType Contact { get; }
        IQBStringType Notes { get; }
        IQBStringType JobDesc { get; }
        IQBDateType JobStartDate { get; }
        IQBDateType JobEndDate { get; }
        IQBBaseRef CurrencyRef { get; }
        IQBGUIDType ExternalGUID { get; }
    }

    public interface ICustomerAdd : IQBBase
    {
        IQBStringType Name { get; }
        IQBBoolType IsActive { get; }
        IQBBaseRef ParentRef { get; }
        IQBStringType CompanyName { get; }
        IAddress BillAddress { get; }
        IQBStringType Phone { get; }
        IQBStringType AltPhone { get; }
        IQBStringType Fax { get; }
        IQBStringType Notes { get; }
        IQBStringType JobDesc { get; }
        IQBDateType JobStartDate { get; }
        IQBDateType JobEndDate { get; }
    }

    public interface ICustomerMod : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType EditSequence { get; }
        IQBStringType CompanyName { get; }
        IAddress BillAddress { get; }
        IQBStringType Phone { get; }
        IQBStringType AltPhone { get; }
        IQBStringType Fax { get; }
        IQBStringType Notes { get; }
    }

    public interface IEmployeePayrollInfo : IQBBase
    {
        IQBENUseTimeDataToCreatePaychecksType UseTimeDataToCreatePaychecks { get; }
        IQBBoolType IsUsingTimeDataToCreatePaychecks { get; }
        IOREarnings OREarnings { get; }
    }

    public interface IEmployeeRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBDateTimeType TimeCreated { get; }
        IQBDateTimeType TimeModified { get; }
        IQBStringType EditSequence { get; }
        IQBStringType Name { get; }
        IQBStringType FirstName { get; }
        IQBStringType Email { get; }
        IEmployeePayrollInfo EmployeePayrollInfo { get; }
        IQBGUIDType ExternalGUID { get; }
    }

    public interface IEmployeeAdd : IQBBase
    {
        IQBStringType FirstName { get; }
        IQBStringType LastName { get; }
        IQBStringType Email { get; }
        IEmployeePayrollInfo EmployeePayrollInfo { get; }
    }

    public interface IEmployeeMod : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType EditSequence { get; }
        IQBStringType Email { get; }
    }

    public interface IOtherNameMod : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType EditSequence { get; }
        IQBStringType Email { get; }
    }

    public interface IItemServiceRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBDateTimeType TimeCreated { get; }
        IQBDateTimeType TimeModified { get; }
        IQBStringType Name { get; }
        IQBStringType FullName { get; }
        IQBBoolType IsActive { get; }
        IQBBaseRef ParentRef { get; }
        IORSalesPurchase ORSalesPurchase { get; }
        IQBGUIDType ExternalGUID { get; }
    }

    public interface IItemServiceAdd : IQBBase
    {
        IQBStringType Name { get; }
        IQBBoolType IsActive { get; }
        IQBBaseRef ParentRef { get; }
        IORSalesPurchase ORSalesPurchase { get; }
    }
}
