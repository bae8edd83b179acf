// Stand-in for the host ERP's libraries (S50cBL22, S50cBO22, S50cDL22, S50cSys22, VBA): only the members
// the add-in calls, over the company's data that the host keeps in memory and that the host's part fills.
namespace S50cBL22
{
	using System;
	using System.Linq;
	using S50cBO22;
	using S50cDL22;

	public delegate void ExtenderEventHandler(object sender, ExtenderEventArgs e);

	public interface _ISageExtender
	{
		string Initialize(string applicationKey);
		void SetExtenderEventHandler(string entityId, ExtenderEvents eventHandler);
		object SetExtenderSystemEventHandler(ExtenderSystemEvents eventHandler);
	}

	public interface ISageExtender : _ISageExtender
	{
	}

	public class ExtenderEventArgs
	{
		public object data;
	}

	/// <summary>Events the host raises for the whole application.</summary>
	public class ExtenderSystemEvents
	{
		public ExtenderEventHandler OnInitialize, OnMenuItem;
	}

	/// <summary>Events the host raises on one document window.</summary>
	public class ExtenderEvents : ExtenderSystemEvents
	{
		public ExtenderEventHandler OnLoad, OnNew, OnSave, OnValidating;
	}

	public interface IChildWindow
	{
	}

	public interface IWorkspaceWindow
	{
	}

	public interface IDialogWindow
	{
	}

	/// <summary>The business object that edits one item transaction.</summary>
	public class BSOItemTransaction
	{
		public ItemTransaction Transaction { get; set; }

		public void RemoveLine(int lineItemID)
		{
			Transaction.Details.RemoveAll(line => line.LineItemID == lineItemID);
			Calculate(true, true);
		}

		/// <summary>Each line is quantity times price; the total adds each line's tax group rate unless prices include tax.</summary>
		public void Calculate(bool taxes, bool totals)
		{
			foreach (var line in Transaction.Details)
			{
				line.TotalGrossAmount = line.TotalNetAmount = Math.Round(line.Quantity * line.UnitPrice, 2);
			}
			Transaction.TotalGrossAmount = Transaction.Details.Sum(line => line.TotalGrossAmount);
			Transaction.TotalTransactionAmount = Math.Round(Transaction.Details.Sum(line => line.TotalNetAmount * (Transaction.TransactionTaxIncluded ? 1 : 1 + CompanyData.TaxRates[line.TaxableGroupID])), 2);
		}

		/// <summary>Calculate works taxes out per line: nothing is left to adjust.</summary>
		public void CalculateTaxDetailsAdjustment()
		{
		}
	}
}

namespace S50cBO22
{
	using System;
	using System.Collections.Generic;

	public class ExtendedPropertyList : Dictionary<string, object>
	{
		public object get_Value(string key) => this[key];
	}

	public enum TransactionNatureEnum
	{
		IDNATTRNF,
		IDNATTRNC
	}

	public class Document
	{
		public DocumentNature Nature = new DocumentNature();
	}

	public class DocumentNature
	{
		public TransactionNatureEnum NatureID;
	}

	public class Customer
	{
		public double CustomerID;
		public int TenderID;
	}

	public class CustomerClass : Customer
	{
	}

	public class Item
	{
		public string ItemID, Description, UnitList;
		public DateTime CreateDate;
		public short TaxableGroupID;
	}

	public class Tender
	{
		public int TenderID;
	}

	public class Salesman
	{
		public int SalesmanID;
	}

	public class Zone
	{
		public int ZoneID;
	}

	public class Carrier
	{
		public string CarrierID;
	}

	public class Payment
	{
		public int PaymentID;
	}

	public class ItemTransaction
	{
		public string TransDocument, TransSerial, VoidMotive, OriginatingON, PartyFederalTaxID;
		public double TransDocNumber, PartyID, TotalGrossAmount, TotalTransactionAmount;
		public int PartyFiscalStatus;
		public bool TransactionTaxIncluded = true;
		public DateTime CreateDate = DateTime.Today;
		public Tender Tender = new Tender();
		public Salesman Salesman;
		public Zone Zone;
		public Carrier Carrier;
		public Payment Payment;
		public ItemTransactionDetailList Details = new ItemTransactionDetailList();
	}

	public class ItemTransactionDetailList : List<ItemTransactionDetail>
	{
		/// <summary>The ids of the documents the lines come from, separated by ';'.</summary>
		public string OriginTransactionList = "";

		public bool HaveOriginLines => OriginTransactionList.Length > 0;
	}

	public class ItemTransactionDetail
	{
		public int LineItemID;
		public string ItemID, Description, BaseCurrency, UnitList, UnitOfSaleID;
		public short TaxableGroupID;
		public double Quantity, UnitPrice, TotalGrossAmount, TotalNetAmount;
		public DateTime CreateDate, CreateTime, ActualDeliveryDate;

		public bool SetUnitOfSaleID(string unitOfSaleID)
		{
			UnitOfSaleID = unitOfSaleID;
			return true;
		}
	}

	public class ItemTransactionDetailClass : ItemTransactionDetail
	{
	}

	/// <summary>A document's id, written by the host as "DOCUMENT SERIAL/NUMBER".</summary>
	public class TransactionID
	{
		public string TransDocument, TransSerial;
		public double TransDocNumber;

		public bool FromString(string value)
		{
			var parts = value.Split(' ', '/');
			if (parts.Length != 3 || !double.TryParse(parts[2], out var number))
			{
				return false;
			}
			TransDocument = parts[0];
			TransSerial = parts[1];
			TransDocNumber = number;
			return true;
		}

		public override string ToString() => TransDocument + " " + TransSerial + "/" + TransDocNumber;
	}

	public class TransactionIDClass : TransactionID
	{
	}
}

namespace S50cDL22
{
	using System.Collections.Generic;
	using System.Linq;
	using S50cBO22;

	/// <summary>The company's data that the host keeps in memory.</summary>
	public static class CompanyData
	{
		public static string BaseCurrency = "EUR";
		public static Dictionary<string, Document> Documents = new Dictionary<string, Document>();
		public static Dictionary<double, Customer> Customers = new Dictionary<double, Customer>();
		public static Dictionary<string, Item> Items = new Dictionary<string, Item>();
		public static List<int> Tenders = new List<int>();
		public static Dictionary<short, double> TaxRates = new Dictionary<short, double>();
	}

	public class DSOCache
	{
		public CustomerProvider CustomerProvider = new CustomerProvider();
		public TenderProvider TenderProvider = new TenderProvider();
		public ItemProvider ItemProvider = new ItemProvider();
	}

	public class CustomerProvider
	{
		/// <summary>A fresh copy of the stored customer, as a load from the database gives.</summary>
		public Customer GetCustomerFromPartyID(double partyID, bool forUpdate, bool useCache)
		{
			var customer = CompanyData.Customers[partyID];
			return new CustomerClass { CustomerID = customer.CustomerID, TenderID = customer.TenderID };
		}
	}

	public class TenderProvider
	{
		public int GetFirstID() => CompanyData.Tenders.Min();
	}

	public class ItemProvider
	{
		public Item GetItem(string itemID, string currency) => CompanyData.Items[itemID];
	}
}

namespace S50cSys22
{
	using System.Collections.Generic;
	using S50cBO22;
	using S50cDL22;

	public class SystemSettings
	{
		public string BaseCurrency => CompanyData.BaseCurrency;
		public WorkstationInfo WorkstationInfo = new WorkstationInfo();
	}

	public class WorkstationInfo
	{
		public Dictionary<string, Document> Document => CompanyData.Documents;
	}
}

namespace VBA
{
	public enum VbMsgBoxStyle
	{
		vbOKOnly
	}

	public enum VbMsgBoxResult
	{
		vbOK = 1,
		vbCancel
	}
}
