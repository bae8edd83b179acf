/*
 * Adds tax-free handling to a sales document through its extender events. Confirming the etaxfree
 * menu dialog records the buyer details and the ticked line ids, and arms the static _launch flag.
 * On validation, a voided document or a credit note cancels the tax-free records of itself or of
 * the documents it came from. When the flag is armed, validation may also drop the unticked lines
 * and add a service line, and saving registers the buyer with App.Provider and updates the
 * customer's tender. OnNew disarms the flag, so the dialog has to be confirmed again for each new
 * document.
 */
using csharp_etaxfree.Objects;
using csharp_etaxfree.Objects.BuyerExtensions;
using S50cBL22;
using S50cBO22;
using S50cDL22;
using S50cSys22;
using sage_etaxfree;
using sage_etaxfree.Forms;
using sage_etaxfree.SQL;
using sage_etaxfree.Struct;
using SmartFramework.Core.Models;
using SmartFramework.Core.Utilities;
using SmartFramework.Sage50c.Controllers;
using SmartFramework.Sage50c.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace sage_etaxfree_50c.Handlers
{
    /// <summary>
    /// The BSO and the dialog are per instance, while the line id lists and _launch are static, so
    /// every handler instance shares them.
    /// </summary>
    public class TransactionHandler
    {
        private ExtenderEvents _extenderEvents;
        public BSOItemTransaction _transactionManager;
        /// <summary>
        /// A reused scratch key: OnValidating parses each origin document key into it with
        /// FromString before it looks up that document's tax-free record.
        /// </summary>
        public TransactionID _TransactionID = new TransactionIDClass();
        /// <summary>
        /// A static copy of the BSO captured in OnInitialize, so it can be reached without a
        /// handler instance.
        /// </summary>
        public static BSOItemTransaction staticTM;


        private ETaxFree _eTaxFree;

        public TransactionHandler()
        {
        }

        /// <summary>
        /// Must be called before any event fires, and OnInitialize has to run before the other
        /// handlers because they all read _transactionManager.
        /// </summary>
        public void SetHeaderEventsHandler(ExtenderEvents extenderEvents)
        {
            _extenderEvents = extenderEvents;
            _extenderEvents.OnInitialize += OnInitialize;
            _extenderEvents.OnLoad += OnLoad;
            _extenderEvents.OnMenuItem += OnMenuItem;
            _extenderEvents.OnNew += OnNew;
            _extenderEvents.OnSave += OnSave;
            _extenderEvents.OnValidating += OnValidating;
        }

        /// <summary>
        /// Line ids are stored boxed as object, and Except and Contains compare them with Equals,
        /// so boxed ints of equal value match.
        /// </summary>
        public static List<object> _products = new List<object>();
        public static List<object> _eligibleProducts = new List<object>();
        public static List<object> _nonElegibleProducts = new List<object>();
        public static List<object> _nonElegibleProductsNoTax = new List<object>();

        /// <summary>
        /// Set when the etaxfree dialog returns OK and cleared only in OnNew. It gates line
        /// removal, the service line and buyer registration.
        /// </summary>
        private static bool _launch = false;

        public void OnInitialize(object sender, ExtenderEventArgs e)
        {
            // Here e.data is an ExtendedPropertyList holding the BSO, while in OnLoad it is the
            // transaction itself.
            var extProps = (ExtendedPropertyList)e.data;
            _transactionManager = (BSOItemTransaction)extProps.get_Value(Statics.STRING_ExtProps_refBSO);
            staticTM = _transactionManager;
        }

        public void OnLoad(object sender, ExtenderEventArgs e)
        {
            _transactionManager.Transaction = (ItemTransaction)e.data;
        }

        public void OnMenuItem(object sender, ExtenderEventArgs e)
        {
            var logger = Extender.SmartApp.Logger;
            try
            {
                logger.Info("DEBUG MENU ITEM CALLED");

                // Null data gives a null tag, which the whitespace check below turns into an early
                // return.
                var tag = e.data?.ToString();

                logger.Info("TAG: " + tag + ": BEGIN");

                if (string.IsNullOrWhiteSpace(tag))
                {
                    logger.Warn("No Tag, exiting");
                    return;
                }

                switch (tag.ToLower())
                {
                    case "settings":
                        logger.Info("TAG.SETTINGS: BEGIN");
                        new Settings(Extender.SmartApp).ShowDialog();
                        logger.Info("TAG.SETTINGS: FINISHED");
                        break;
                    case "reprint":
                        logger.Info("TAG.REPRINT: BEGIN");
                        var sqlLog = new SQLTaxFreeLog(Extender.SmartApp);
                        string documentDate = null;
                        string documentNumber = null;
                        string documentString = null;
                        // Get fills the three ref strings, and the ?. trims pass a null value to
                        // Print as null instead of throwing.
                        sqlLog.Get(ref documentDate, ref documentNumber, ref documentString);
                        logger.Info($"documentDate: {documentDate},documentNumber: {documentNumber},documentString: {documentString}");
                        App.Provider.Print(documentDate?.Trim(), documentNumber?.Trim(), documentString?.Trim());
                        logger.Info("TAG.REPRINT: FINISHED");
                        break;
                    case "etaxfree":
                        // OK keeps the buyer's form and the ticked lines, and launches the issue on
                        // the next validation and save.
                        var eTaxFree = new ETaxFree(_transactionManager.Transaction);
                        if (eTaxFree.ShowDialog() == DialogResult.OK)
                        {
                            _eTaxFree = eTaxFree;
                            // _products captures every line id on the document at this moment, so
                            // that OnValidating can later remove the ones missing from
                            // EligibleLines.
                            _products = _transactionManager.Transaction.Details.Cast<ItemTransactionDetail>().Select(line => (object)line.LineItemID).ToList();
                            _eligibleProducts = eTaxFree.EligibleLines.ToList();
                            _launch = true;
                        }
                        break;
                    default:
                        // Any tag other than settings, reprint or etaxfree is forwarded lowercased to
                        // the framework's POS function handler.
                        logger.Info($"CALLING ORIGINAL METHOD OnFuncPOS({tag.ToLower()}) to Smart Framework");
                        new FuncPOS(Extender.SmartApp).OnFuncPOS(tag.ToLower());
                        logger.Info("METHOD: FINISHED");
                        break;
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so the host still sees the failure.
                logger.Error(ex, ex.Message + ": Error at OnLoad event");
                throw;
            }
        }

        public void OnNew(object sender, ExtenderEventArgs e)
        {
            App._transactionManager = _transactionManager;
            _launch = false;
        }

        public void OnSave(object sender, ExtenderEventArgs e)
        {
            // _launch is set when the etaxfree dialog is confirmed and reset by OnNew; without it
            // nothing is registered.
            if (!_launch)
                return;

            // formValues holds what was typed in the etaxfree dialog that set _launch.
            App.Provider.New(_transactionManager.Transaction, new Buyer
            {
                TaxRegistrationNumber = _transactionManager.Transaction.PartyFederalTaxID,
                ResidenceCountryCode = _eTaxFree.formValues.ResidenceCountryCode,
                BirthDate = _eTaxFree.formValues.BirthDate,
                IdentityDoc = new IdentityDoc
                {
                    Type = _eTaxFree.formValues.Type,
                    Number = _eTaxFree.formValues.Number,
                    CountryCode = _eTaxFree.formValues.CountryCode
                }
            });

            CustomerClass customer;
            // Loads the customer for the document's party, gives it the document's tender and
            // patches it back through the Sage controller.
            customer = (CustomerClass)Extender.SmartApp.Engine.DSOCache.CustomerProvider.GetCustomerFromPartyID(_transactionManager.Transaction.PartyID, false, true);
            customer.TenderID = _transactionManager.Transaction.Tender.TenderID;
            Extender.SmartApp.SageControllers.Customer.Patch(customer, false, false);

            // Clearing before reassigning also empties the old list objects for any code still
            // holding them. _launch stays armed until OnNew.
            _products.Clear();
            _eligibleProducts.Clear();
            _products = new List<object>();
            _eligibleProducts = new List<object>();
        }

        public void OnValidating(object sender, ExtenderEventArgs e)
        {
            var extProps = (ExtendedPropertyList)e.data;
            var trn = (ItemTransaction)extProps.get_Value("Transaction");
            // The cast to bool requires the VoidDoc property to hold a boolean.
            var VoidDoc = (bool)extProps.get_Value("VoidDoc");

            // The non-short-circuit | evaluates both operands, and either a void motive or the
            // VoidDoc flag selects this path. An existing record is cancelled at the provider with
            // code 'D' and the gross total, then marked void locally.
            if (!string.IsNullOrWhiteSpace(trn.VoidMotive) | VoidDoc)
            {
                if (new SQLTaxFree(Extender.SmartApp).Exist(trn.TransDocument, trn.TransSerial, trn.TransDocNumber.ToString()))
                {
                    App.Provider.Void(new SQLTaxFree(Extender.SmartApp).GetProviderTFID(trn.TransDocument, trn.TransSerial, trn.TransDocNumber.ToString()), 'D', trn.TransDocument, trn.TransSerial, trn.TransDocNumber.ToString(), trn.TotalGrossAmount);
                    new SQLTaxFree(Extender.SmartApp).Void(trn.TransDocument, trn.TransSerial, trn.TransDocNumber.ToString());
                }
            }
            else
            {
                // A credit note with no void motive cancels the records of its origin documents,
                // using code 'R' and passing no amount.
                if (GetTransactionNatureId(trn.TransDocument) == TransactionNatureEnum.IDNATTRNC) //Credit Note
                {
                    if (string.IsNullOrEmpty(trn.VoidMotive))
                    {
                        if (trn.Details.HaveOriginLines)
                        {
                            // Origin keys are separated by ';', and each key that has a tax-free
                            // record is voided at the provider first, then locally.
                            var OriginsIDs = trn.Details.OriginTransactionList.Split(';');

                            foreach (var transactionid in OriginsIDs)
                            {
                                _TransactionID.FromString(transactionid);

                                if (new SQLTaxFree(Extender.SmartApp).Exist(_TransactionID.TransDocument, _TransactionID.TransSerial, _TransactionID.TransDocNumber.ToString()))
                                {
                                    App.Provider.Void(new SQLTaxFree(Extender.SmartApp).GetProviderTFID(_TransactionID.TransDocument, _TransactionID.TransSerial, _TransactionID.TransDocNumber.ToString()), 'R', _TransactionID.TransDocument, _TransactionID.TransSerial, _TransactionID.TransDocNumber.ToString());
                                    new SQLTaxFree(Extender.SmartApp).Void(_TransactionID.TransDocument, _TransactionID.TransSerial, _TransactionID.TransDocNumber.ToString());
                                }
                            }
                        }
                        else
                        {
                            // Without origin lines, the single OriginatingON key identifies the
                            // document to cancel.
                            _TransactionID.FromString(trn.OriginatingON);

                            if (new SQLTaxFree(Extender.SmartApp).Exist(_TransactionID.TransDocument, _TransactionID.TransSerial, _TransactionID.TransDocNumber.ToString()))
                            {
                                App.Provider.Void(new SQLTaxFree(Extender.SmartApp).GetProviderTFID(_TransactionID.TransDocument, _TransactionID.TransSerial, _TransactionID.TransDocNumber.ToString()), 'R', _TransactionID.TransDocument, _TransactionID.TransSerial, _TransactionID.TransDocNumber.ToString());
                                new SQLTaxFree(Extender.SmartApp).Void(_TransactionID.TransDocument, _TransactionID.TransSerial, _TransactionID.TransDocNumber.ToString());
                            }

                        }
                    }
                }

            }

            // The voids above run whatever the flag says, and only the steps below depend on a
            // confirmed dialog.
            if (!_launch)
                return;

            if (App.Settings.TransactionChoice == 0)
            {
                _nonElegibleProducts = _products.Except(_eligibleProducts).ToList();

                foreach (var item in _nonElegibleProducts)
                {
                    // Unboxing needs each stored id to be an int.
                    _transactionManager.RemoveLine((int)item);
                }

            }

            // With TransactionType 0, the gross of the ticked lines still present is summed. A
            // zero sum, for example when no eligible line remains, adds no service line.
            if (App.Settings.TransactionType == 0)
            {
                // The gross amount of the eligible lines, whose ids _eligibleProducts holds.
                double _grossAmount = _transactionManager.Transaction.Details.Cast<ItemTransactionDetail>().Where(line => _eligibleProducts.Contains(line.LineItemID)).Sum(line => line.TotalGrossAmount);

                if (_grossAmount != 0)
                {
                    AddServiceLine(_grossAmount);
                }

            }

        }


        /// <summary>
        /// Builds a framework customer from the dialog values and the document's party settings,
        /// with CustomerID set to the given value. It returns the id of the customer found or
        /// created, or -1 when the response is null or not OK.
        /// </summary>
        private double InsertCustomer(double _LineItemID)
        {
            var _customer = new SmartFramework.Core.Models.Customer
            {
                CustomerID = _LineItemID,
                OrganizationName = _eTaxFree.formValues.Name,
                FederalTaxId = _eTaxFree.formValues.VATNumber,

                CountryID = new sage_etaxfree.SQL.SQL(Extender.SmartApp).GetCountrieISOByCode(_eTaxFree.formValues.ResidenceCountryCode),
                EntityFiscalStatusID = _transactionManager.Transaction.PartyFiscalStatus,
                SalesmanId = Convert.ToInt32(_transactionManager.Transaction.Salesman.SalesmanID),
                ZoneID = _transactionManager.Transaction.Zone.ZoneID,
                CarrierID = _transactionManager.Transaction.Carrier.CarrierID,
                PaymentID = _transactionManager.Transaction.Payment.PaymentID,
                TenderID = Extender.SmartApp.Engine.DSOCache.TenderProvider.GetFirstID(),
                LimitType = SmartFramework.Core.Enums.Enums.CustomerLimitType.NONE
            };

            SmartResponse customerResponse = new CustomerHelper(Extender.SmartApp).GetOrCreateCustomer(_customer, false, false, true);
            if (customerResponse == null || customerResponse.Status != HttpStatusCode.OK)
            {
                return -1;
            }

            // Data is cast to the Sage customer type to read its id.
            return ((S50cBO22.Customer)customerResponse.Data).CustomerID;

        }
        /// <summary>
        /// Moves the eligible lines to taxable group TM05 and appends one TITM line priced at their
        /// gross. It then shifts that line's price so the document total returns to its value
        /// before the change.
        /// </summary>
        private void AddServiceLine(double _grossAmount)
        {
            ItemTransactionDetail _transLine;
            double diff;
            // The total before any change is the target that the rounding correction aims for.
            var _TotalTransactionAmount = _transactionManager.Transaction.TotalTransactionAmount;
            int _LineItemID = -1;
            Item _item = Extender.SmartApp.Engine.DSOCache.ItemProvider.GetItem(App.Settings.TITM, Extender.SmartApp.Engine.SystemSettings.BaseCurrency);

            //Desmarcar IVA Incluído
            _transactionManager.Transaction.TransactionTaxIncluded = false;

            // Every eligible line except a TITM line gets TM05 parsed as a short, and a
            // non-numeric setting makes short.Parse throw.
            foreach (ItemTransactionDetail line in _transactionManager.Transaction.Details)
            {
                if (_eligibleProducts.Exists(x => (int)x == line.LineItemID))
                {
                    if (line.ItemID != App.Settings.TITM)
                    {
                        line.TaxableGroupID = short.Parse(App.Settings.TM05);
                    }
                }
            }

            Document mDoc = Extender.SmartApp.Engine.SystemSettings.WorkstationInfo.Document[_transactionManager.Transaction.TransDocument];

            _transLine = new ItemTransactionDetailClass();
            _transLine.BaseCurrency = Extender.SmartApp.Engine.SystemSettings.BaseCurrency;
            _transLine.ItemID = _item.ItemID;
            _transLine.CreateDate = _item.CreateDate;
            _transLine.CreateTime = DateTime.Now;
            _transLine.ActualDeliveryDate = DateTime.Now;
            _transLine.Description = _item.Description;
            _transLine.Quantity = 1.000000;
            _transLine.UnitPrice = _grossAmount;
            _transLine.UnitList = _item.UnitList;
            _transLine.SetUnitOfSaleID("UN");
            _transLine.TaxableGroupID = _item.TaxableGroupID;
            // The new id is the line count plus one, so a document with 4 lines gives id 5. The
            // correction below finds the line again by this id together with the item id.
            _LineItemID = _transactionManager.Transaction.Details.Count + 1;
            _transLine.LineItemID = _LineItemID;
            _transLine.TotalGrossAmount = _grossAmount;
            _transLine.TotalNetAmount = _grossAmount;
            _transactionManager.Transaction.Details.Add(_transLine);

            // The totals are recalculated and the tax details adjusted before the new total is
            // compared with the captured one.
            _transactionManager.Calculate(true, true);
            _transactionManager.CalculateTaxDetailsAdjustment();
            // diff is the old total minus the new one, rounded to 2 decimals. For example, 100.00
            // against 99.97 gives 0.03, which is added to the new line's unit price before one
            // more recalculation. A negative diff lowers the price.
            diff = Math.Round(_TotalTransactionAmount - _transactionManager.Transaction.TotalTransactionAmount, 2);
            if (diff != 0)
            {
                ItemTransactionDetail line = _transactionManager.Transaction.Details.Cast<ItemTransactionDetail>().FirstOrDefault(detail => (detail.LineItemID == _LineItemID && detail.ItemID == _item.ItemID));
                if (line != null)
                {
                    line.UnitPrice = line.UnitPrice + diff;
                    _transactionManager.Calculate(true, true);
                }
            }
        }

        private TransactionNatureEnum GetTransactionNatureId(string code)
        {
            // Reads the nature of a document type from the workstation's document settings, and
            // OnValidating uses it to detect credit notes.
            return Extender.SmartApp.Engine.SystemSettings.WorkstationInfo.Document[code].Nature.NatureID;
        }
    }
}
