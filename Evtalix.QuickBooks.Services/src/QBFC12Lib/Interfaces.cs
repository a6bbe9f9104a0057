/*
 * Declares managed views of COM interfaces from the QBFC12Lib type library, so the program can
 * build requests and read responses through early-bound calls. Each interface carries ComImport,
 * TypeIdentifier and a Guid, which lets the runtime treat it as equivalent to the library's
 * interface with the same identifier. Request interfaces (the Add, Mod and Query shapes) hand out
 * typed property wrappers such as IQBStringType, which a caller fills with SetValue. Replies
 * arrive as IMsgSetResponse, whose ResponseList yields IResponse items. Each item's Detail is cast
 * to a typed list such as IVendorRetList, walked with Count and GetAt, and read back through
 * GetValue.
 */
using System;
using System.Runtime.InteropServices;

namespace QBFC12Lib
{
	/// <summary>
	/// The Guid must match the interface identifier in the COM library exactly. Type equivalence
	/// and the QueryInterface issued on a cast both go by it, so a changed value makes casts from
	/// COM objects fail with InvalidCastException.
	/// </summary>
	[Guid("5FF3CB4D-9A58-4D22-AC20-5BB5FB36A974")]
	[TypeIdentifier]
	[ComImport]
	public interface IMsgSetResponse
	{
		/// <summary>
		/// Entry point into a reply. The list holds IResponse items, each with its own status and
		/// Detail, so a successful first item says nothing about the others.
		/// </summary>
		IResponseList ResponseList
		{
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// The BStr marshalling copies the returned COM BSTR into a managed string and frees the
		/// native copy, so the caller owns nothing to release.
		/// </summary>
		[DispId(3)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ToXMLString();
	}

	/// <summary>
	/// The property returns a live COM object, so filter settings are made on that returned object
	/// rather than on this wrapper; the other IOR* interfaces here work the same way.
	/// </summary>
	[Guid("56000116-AAED-4579-AAEE-F65FDAD0766A")]
	[TypeIdentifier]
	[ComImport]
	public interface IORCustomerListQuery : IQBBase
	{
		ICustomerListFilter CustomerListFilter
		{
			[DispId(6)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}

	/// <summary>
	/// ClearEarnings is an IQBBoolType, so the flag is set by calling SetValue on the returned
	/// wrapper, not by assigning a bool.
	/// </summary>
	[Guid("56000119-AAED-4579-AAEE-F65FDAD0766A")]
	[TypeIdentifier]
	[ComImport]
	public interface IOREarnings : IQBBase
	{
		IQBBoolType ClearEarnings
		{
			[DispId(4)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}

    [TypeIdentifier]
    [Guid("56000455-AAED-4579-AAEE-F65FDAD0766A")]
    [ComImport]
    public interface IORItemRet : IQBBase
    {
        IItemServiceRet ItemServiceRet
        {
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Typed list for item results, reached by casting IResponse.Detail; Count and GetAt are used
    /// together to walk it.
    /// </summary>
    [Guid("56000995-AAED-4579-AAEE-F65FDAD0766A")]
    [TypeIdentifier]
    [ComImport]
    public interface IORItemRetList : IQBBase
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(4)]
        IORItemRet GetAt(int index);

        int Count
        {
            [DispId(5)]
            get;
        }
    }

    [Guid("56000122-AAED-4579-AAEE-F65FDAD0766A")]
    [TypeIdentifier]
    [ComImport]
    public interface IORListQuery : IQBBase
    {
        IListFilter ListFilter
        {
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// IQBPriceType holds the price as a double, so a value like 19.99 is stored as the nearest
    /// binary fraction and may need rounding when converted to decimal.
    /// </summary>
    [TypeIdentifier]
    [Guid("56000150-AAED-4579-AAEE-F65FDAD0766A")]
    [ComImport]
    public interface IORPrice : IQBBase
    {
        IQBPriceType Price
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(4)]
            get;
        }
    }

    [TypeIdentifier]
    [ComImport]
    [Guid("56000149-AAED-4579-AAEE-F65FDAD0766A")]
    public interface IORSalesPurchase : IQBBase
    {
        /// <summary>
        /// A price is reached by the chain SalesOrPurchase.ORPrice.Price, then read or written
        /// through that IQBPriceType.
        /// </summary>
        ISalesOrPurchase SalesOrPurchase
        {
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Each property returns a string wrapper that is filled with SetValue before the request is
    /// sent.
    /// </summary>
    [TypeIdentifier]
    [ComImport]
    [Guid("56000575-AAED-4579-AAEE-F65FDAD0766A")]
    public interface IOtherNameAdd : IQBBase
    {
        IQBStringType FirstName
        {
            [DispId(8)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBStringType LastName
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(10)]
            get;
        }

        IQBStringType Email
        {
            [DispId(18)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Mirrors FirstName and Email from IOtherNameAdd but under different DispIds, so dispatch
    /// numbers from one interface cannot be reused for the other.
    /// </summary>
    [Guid("56000763-AAED-4579-AAEE-F65FDAD0766A")]
    [TypeIdentifier]
    [ComImport]
    public interface IOtherNameRet : IQBBase
    {
        IQBIDType ListID
        {
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBDateTimeType TimeCreated
        {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBDateTimeType TimeModified
        {
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBStringType EditSequence
        {
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBStringType Name
        {
            [DispId(8)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBStringType FirstName
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(12)]
            get;
        }

        IQBStringType Email
        {
            [DispId(23)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// ExternalGUID comes back as a string, not System.Guid, so comparing it with a Guid value
        /// needs Guid.Parse or Guid.TryParse first.
        /// </summary>
        IQBGUIDType ExternalGUID
        {
            [DispId(28)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// List of other-name results, obtained by casting IResponse.Detail and walked with Count and
    /// GetAt.
    /// </summary>
    [Guid("56001084-AAED-4579-AAEE-F65FDAD0766A")]
    [TypeIdentifier]
    [ComImport]
    public interface IOtherNameRetList : IQBBase
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(4)]
        IOtherNameRet GetAt(int index);

        int Count
        {
            [DispId(5)]
            get;
        }
    }

    [TypeIdentifier]
    [Guid("AD3F9775-DAA6-47D4-AB67-035D78A7DC4A")]
    [ComImport]
    public interface IQBAmountType : IBasicPropertyType
    {
        /// <summary>
        /// Returns a double, so sums of many amounts can drift; for example, adding 0.1 ten times
        /// gives 0.9999999999999999 rather than 1.
        /// </summary>
        [DispId(6)]
        double GetValue();
    }

    /// <summary>
    /// Each setter takes an enum value marked In, so the value only travels to the COM object and
    /// nothing is written back.
    /// </summary>
    [Guid("EAE68D41-734C-4AA8-8657-85C974535CD2")]
    [TypeIdentifier]
    [ComImport]
    public interface IQBAuthPreferences
    {
        [DispId(5)]
        void PutUnattendedModePref([In] ENUnattendedModePrefType unattendedModePref);

        [DispId(7)]
        void PutPersonalDataPref([In] ENPersonalDataPrefType personalDataPref);
    }

    /// <summary>
    /// A request names a linked record, such as the customer or item in ITimeTrackingAdd, by
    /// calling SetValue on FullName.
    /// </summary>
    [Guid("70B93034-B20C-4DBC-AF9A-099FBACAA2F1")]
    [TypeIdentifier]
    [ComImport]
    public interface IQBBaseRef : IQBBase
    {
        IQBStringType FullName
        {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Both directions are declared: SetValue fills a request flag and GetValue reads one back, as
    /// with IsBillable on ITimeTrackingRet.
    /// </summary>
    [TypeIdentifier]
    [Guid("A9F58D8F-4A97-427D-AAA5-DB718AFACAFD")]
    [ComImport]
    public interface IQBBoolType : IBasicPropertyType
    {
        [DispId(5)]
        void SetValue(bool val);

        [DispId(6)]
        bool GetValue();
    }

    [Guid("7AACEA08-0F22-407C-A032-4D881BAF3A7E")]
    [TypeIdentifier]
    [ComImport]
    public interface IQBDateTimeType : IBasicPropertyType
    {
        /// <summary>
        /// Only a getter is declared, so this wrapper serves result fields such as TimeCreated and
        /// TimeModified. Default interop marshalling carries DateTime as an OLE Automation DATE,
        /// which holds no time-zone information.
        /// </summary>
        [DispId(6)]
        DateTime GetValue();
    }

    /// <summary>
    /// Used for request fields such as ITimeTrackingAdd.TxnDate; unlike IQBDateTimeType it can be
    /// written.
    /// </summary>
    [TypeIdentifier]
    [ComImport]
    [Guid("AB50BE04-CDB3-4412-AB7B-D521CE6CCDAE")]
    public interface IQBDateType : IBasicPropertyType
    {
        [DispId(5)]
        void SetValue(DateTime val);

        [DispId(6)]
        DateTime GetValue();
    }

    [Guid("56000109-AAED-4579-AAEE-F65FDAD0766A")]
    [TypeIdentifier]
    [ComImport]
    public interface IQBENAccountTypeType : IBasicPropertyType
    {
        [DispId(5)]
        void SetValue(ENAccountType val);

        [DispId(6)]
        ENAccountType GetValue();
    }

    [TypeIdentifier]
    [Guid("56000108-AAED-4579-AAEE-F65FDAD0766A")]
    [ComImport]
    public interface IQBENActiveStatusType : IBasicPropertyType
    {
        /// <summary>
        /// The status is passed as text rather than an enum, so the compiler cannot check the
        /// value; the string must be one the COM library accepts.
        /// </summary>
        [DispId(7)]
        void SetAsString([MarshalAs(UnmanagedType.BStr)] string val);
    }

    /// <summary>
    /// Write-only enum wrapper behind ITimeTrackingAdd.BillableStatus; results report billing
    /// through ITimeTrackingRet.IsBillable as a bool instead.
    /// </summary>
    [TypeIdentifier]
    [Guid("56000528-AAED-4579-AAEE-F65FDAD0766A")]
    [ComImport]
    public interface IQBENBillableStatusType : IBasicPropertyType
    {
        [DispId(5)]
        void SetValue(ENBillableStatus val);
    }

    [TypeIdentifier]
    [ComImport]
    [Guid("56000494-AAED-4579-AAEE-F65FDAD0766A")]
    public interface IQBENUseTimeDataToCreatePaychecksType : IBasicPropertyType
    {
        [DispId(5)]
        void SetValue(ENUseTimeDataToCreatePaychecks val);
    }

    [TypeIdentifier]
    [Guid("56000113-AAED-4579-AAEE-F65FDAD0766A")]
    [ComImport]
    public interface IQBENmetaDataType : IBasicPropertyType
    {
        [DispId(5)]
        void SetValue(ENmetaData val);
    }

    [Guid("CBE24C36-8CA3-4BC7-BABC-CF9D66379DEC")]
    [TypeIdentifier]
    [ComImport]
    public interface IQBGUIDType : IBasicPropertyType
    {
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetValue();
    }

    /// <summary>
    /// Both directions use BSTR strings, so a ListID read from a result can be passed back into a
    /// Mod request unchanged.
    /// </summary>
    [TypeIdentifier]
    [Guid("9108BD8B-31F5-47A0-8B13-6F8C5081C769")]
    [ComImport]
    public interface IQBIDType : IBasicPropertyType
    {
        [DispId(5)]
        void SetValue([MarshalAs(UnmanagedType.BStr)] string val);

        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetValue();
    }

    [TypeIdentifier]
    [ComImport]
    [Guid("3BD45375-F634-4016-B47D-49ADAAC7C959")]
    public interface IQBPriceType : IBasicPropertyType
    {
        [DispId(5)]
        void SetValue(double val);

        [DispId(6)]
        double GetValue();
    }

    [Guid("19AE2D96-2237-495B-8F92-6C34E47775DC")]
    [TypeIdentifier]
    [ComImport]
    public interface IQBStringType : IBasicPropertyType
    {
        [DispId(5)]
        void SetValue([MarshalAs(UnmanagedType.BStr)] string val);

        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetValue();
    }

    [TypeIdentifier]
    [Guid("21DEB642-6E6B-4D50-BD20-EC46752B1F21")]
    [ComImport]
    public interface IQBTimeIntervalType : IBasicPropertyType
    {
        /// <summary>
        /// The sign travels in a separate flag and each part is a 16-bit short, so no part can
        /// exceed 32767. For example, 1 hour 30 minutes is SetValue(1, 30, 0, false).
        /// </summary>
        [DispId(5)]
        void SetValue(short hours, short minutes, short seconds, bool isNegative);

        /// <summary>
        /// Returns the four parts through out parameters. To get a total, combine them: (2, 15, 0,
        /// false) gives 2*3600 + 15*60 = 8100 seconds, negated when isNegative is true.
        /// </summary>
        [DispId(6)]
        void GetValue(out short hours, out short minutes, out short seconds, out bool isNegative);
    }

    /// <summary>
    /// One reply item: status fields plus a Detail payload.
    /// </summary>
    [ComImport]
    [Guid("7E9CDE7D-BBCB-4B1C-8202-7123A487A343")]
    [TypeIdentifier]
    public interface IResponse
    {
        int StatusCode
        {
            [DispId(1)]
            get;
        }

        string StatusSeverity
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string StatusMessage
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(3)]
            get;
        }

        /// <summary>
        /// Detail is typed only as IQBBase. Reaching Count and GetAt therefore needs a cast to the
        /// list interface that matches the request, such as ITimeTrackingRetList for time entries.
        /// </summary>
        IQBBase Detail
        {
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        int retCount
        {
            [DispId(6)]
            get;
        }
    }

    [TypeIdentifier]
    [Guid("6BBF97D1-986F-47D9-A38A-CC6111A98E6E")]
    [ComImport]
    public interface IResponseList
    {
        int Count
        {
            [DispId(2)]
            get;
        }

        /// <summary>
        /// Returns individual IResponse items; it is paired with Count to walk the whole reply.
        /// </summary>
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IResponse GetAt(int index);
    }

    [Guid("56000869-AAED-4579-AAEE-F65FDAD0766A")]
    [TypeIdentifier]
    [ComImport]
    public interface ISalesOrPurchase : IQBBase
    {
        IQBStringType Desc
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(4)]
            get;
        }

        IORPrice ORPrice
        {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// AccountRef is a reference wrapper, so the account is named through its FullName.
        /// </summary>
        IQBBaseRef AccountRef
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(6)]
            get;
        }
    }

    /// <summary>
    /// Request shape for a time entry. The date is written through IQBDateType and the person,
    /// customer and service item through IQBBaseRef.FullName. The duration goes through
    /// IQBTimeIntervalType and billing through an enum wrapper.
    /// </summary>
    [TypeIdentifier]
    [ComImport]
    [Guid("56000628-AAED-4579-AAEE-F65FDAD0766A")]
    public interface ITimeTrackingAdd : IQBBase
    {
        IQBDateType TxnDate
        {
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBBaseRef EntityRef
        {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBBaseRef CustomerRef
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(6)]
            get;
        }

        IQBBaseRef ItemServiceRef
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(7)]
            get;
        }

        IQBTimeIntervalType Duration
        {
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBStringType Notes
        {
            [DispId(12)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBENBillableStatusType BillableStatus
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(13)]
            get;
        }
    }

    /// <summary>
    /// Shares EntityRef, CustomerRef, Duration and Notes with ITimeTrackingAdd under different
    /// DispIds, and adds ExternalGUID, read as a string.
    /// </summary>
    [TypeIdentifier]
    [Guid("56000790-AAED-4579-AAEE-F65FDAD0766A")]
    [ComImport]
    public interface ITimeTrackingRet : IQBBase
    {
        IQBDateTimeType TimeCreated
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(5)]
            get;
        }

        IQBDateTimeType TimeModified
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(6)]
            get;
        }

        IQBBaseRef EntityRef
        {
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBBaseRef CustomerRef
        {
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBTimeIntervalType Duration
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(14)]
            get;
        }

        IQBStringType Notes
        {
            [DispId(17)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBGUIDType ExternalGUID
        {
            [DispId(19)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Billing comes back as a bool wrapper rather than the enum used by
        /// ITimeTrackingAdd.BillableStatus, so code that copies a result into a new request has to
        /// map between the two.
        /// </summary>
        IQBBoolType IsBillable
        {
            [DispId(20)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// List of time-entry results, cast from IResponse.Detail and walked with Count and GetAt.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("56001042-AAED-4579-AAEE-F65FDAD0766A")]
    public interface ITimeTrackingRetList : IQBBase
    {
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ITimeTrackingRet GetAt(int index);

        int Count
        {
            [DispId(5)]
            get;
        }
    }

    /// <summary>
    /// Same three string fields as IOtherNameAdd, but with different DispIds.
    /// </summary>
    [TypeIdentifier]
    [ComImport]
    [Guid("56000971-AAED-4579-AAEE-F65FDAD0766A")]
    public interface IVendorAdd : IQBBase
    {
        IQBStringType FirstName
        {
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBStringType LastName
        {
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBStringType Email
        {
            [DispId(21)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// ListID and EditSequence identify the record being changed. IVendorRet exposes both with the
    /// same wrapper types, so values read from a vendor result can be copied in before Email is
    /// set.
    /// </summary>
    [Guid("56000615-AAED-4579-AAEE-F65FDAD0766A")]
    [TypeIdentifier]
    [ComImport]
    public interface IVendorMod : IQBBase
    {
        IQBIDType ListID
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(4)]
            get;
        }

        IQBStringType EditSequence
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(5)]
            get;
        }

        IQBStringType Email
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(23)]
            get;
        }
    }

    [TypeIdentifier]
    [Guid("56000666-AAED-4579-AAEE-F65FDAD0766A")]
    [ComImport]
    public interface IVendorRet : IQBBase
    {
        IQBIDType ListID
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(4)]
            get;
        }

        IQBDateTimeType TimeCreated
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(5)]
            get;
        }

        IQBDateTimeType TimeModified
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(6)]
            get;
        }

        IQBStringType EditSequence
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(7)]
            get;
        }

        IQBStringType Name
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(8)]
            get;
        }

        IQBStringType FirstName
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(14)]
            get;
        }

        IQBStringType Email
        {
            [DispId(27)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IQBGUIDType ExternalGUID
        {
            [DispId(44)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// List of vendor results from IResponse.Detail, walked with Count and GetAt; each item gives
    /// access to ListID and EditSequence for a later IVendorMod.
    /// </summary>
    [Guid("56001127-AAED-4579-AAEE-F65FDAD0766A")]
    [TypeIdentifier]
    [ComImport]
    public interface IVendorRetList : IQBBase
    {
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IVendorRet GetAt(int index);

        int Count
        {
            [DispId(5)]
            get;
        }
    }
}
