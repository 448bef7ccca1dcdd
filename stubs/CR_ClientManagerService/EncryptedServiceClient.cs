// Stand-in for the encrypted channel of the central server's client (CR_ClientManagerService):
// each request the till sends is answered here, as the server would, from the central database
// (customers, documents, the tills' CashBarrier rows) and from the stand-ins' own database
// (numerations, gift cards, coupons, bags). A request that fails, or comes before the client has
// connected, gets an empty response of its own type, which the till reads as a failed call.
using System;
using System.Data.Entity.Migrations;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model;
using Common.Service.ServiceModel.CashBarrier;
using Common.Service.ServiceModel.Customers;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.Documents.Request;
using Common.Service.ServiceModel.Documents.Response;
using Common.Service.ServiceModel.File;
using Common.Service.ServiceModel.GiftCard;
using Common.Service.ServiceModel.Numerations.Request;
using Common.Service.ServiceModel.Numerations.Response;
using Common.Service.ServiceModel.ServerConfig;
using DbManager.DbOperatons;
using ServiceStack;

namespace CR_ClientManagerService
{
    public class EncryptedServiceClient
    {
        private readonly ClientManagerService _server;

        static EncryptedServiceClient()
        {
            // The central database keeps dates as ticks.
            AutoMapping.RegisterConverter<long, DateTime>(ticks => new DateTime(ticks));
            AutoMapping.RegisterConverter<DateTime, long>(date => date.Ticks);
        }

        public EncryptedServiceClient(ClientManagerService server)
        {
            _server = server;
        }

        public TResponse Post<TResponse>(IReturn<TResponse> request) where TResponse : new()
        {
            if (_server.ServerDbName == null)
            {
                return new TResponse();
            }

            try
            {
                using (var central = _server.CentralDatabase())
                using (var own = new StandInEntities())
                {
                    return (TResponse)answer(central, own, request);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return new TResponse();
            }
        }

        private static object answer(DatabaseEntities central, StandInEntities own, object request)
        {
            switch (request)
            {
                case GetNumerationsRequest r:
                    return new GetNumerationsResponse
                    {
                        Result = true,
                        NumerationsModels = numerations(own, r.Filter.NumerationType)
                            .Where(n => n.CashOperation == r.Filter.CashOperation && n.Closed == r.Filter.Closed).ToList()
                    };

                case GetDefaultNumerationDefaultRequest r:
                    {
                        var numeration = numerations(own, r.NumerationType).Where(n => !n.Closed).OrderBy(n => n.ID).First();
                        skipUsed(central, own, numeration);
                        return new GetDefaultNumerationDefaultResponse
                        {
                            Result = true,
                            NumerationsModel = numeration,
                            NumerationType = r.NumerationType,
                            DocumentType = r.NumerationType == NumerationType.Ivoice ? DocumentType.Invoices : DocumentType.Storage
                        };
                    }

                case TakeNumerationRequest r:
                    {
                        var numeration = own.Numerations.Find(r.NumerationsModel.ID);
                        skipUsed(central, own, numeration);
                        var taken = new NumerationsModel { ID = numeration.ID, Name = numeration.Name, Prefix = numeration.Prefix, Number = numeration.Number++ };
                        own.SaveChanges();
                        return new TakeNumerationResponse { Result = true, NumerationsModel = taken };
                    }

                case GetCustomerRequest r:
                    return new GetCustomerResponse { CustomerModel = central.Customers.Find(r.CustomerId)?.ConvertTo<CustomerModel>() };

                case GetDefaultWarehouseRequest _:
                    {
                        var cashBarrier = central.CashBarrier.Find(GlobalPropertyCash.Instance().CashID);
                        return new GetDefaultWarehouseResponse { Result = cashBarrier != null, WarehouseID = cashBarrier?.Warehouse };
                    }

                case GetDocumentsRequest r:
                    {
                        var f = r.Filter;
                        int type = (int)f.DocumentType;
                        long from = f.FromDate?.Ticks ?? 0, to = f.ToDate?.Ticks ?? long.MaxValue;
                        var documents = central.Documents.Where(d => d.Type == type && d.Closed == f.Confirmed && d.Date >= from && d.Date < to
                            && (f.NumerationID == null || d.NumerationID == f.NumerationID)).ToList();
                        return new GetDocumentsResponse { Result = true, DocumentsModels = documents.Select(d => model(central, d, f.WithLine)).ToList() };
                    }

                case AddOrUpdateDocumentsRequest r:
                    central.ExecuteTransaction(transaction => save(central, r.DocumentsModel));
                    return new AddOrUpdateDocumentsResponse { Result = true };

                case GetDocumentXmlRequest r:
                    {
                        // Read as SQL Server would, once a transaction writing the document has
                        // committed: this one's begin waits for SQLite's write lock.
                        var xml = new StringWriter();
                        central.ExecuteTransaction(transaction =>
                        {
                            using (var writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                            {
                                new XmlSerializer(typeof(DocumentsModel)).Serialize(writer, model(central, central.Documents.Find(r.DocumentId), true));
                            }
                        });
                        return new GetDocumentXmlResponse { Result = true, Xml = xml.ToString() };
                    }

                case SendFileRequest r:
                    File.WriteAllBytes(Path.Combine(r.Directory, r.FileName), r.Data);
                    return new SendFileResponse { Result = true };

                case GetGiftCardForCashRequest r:
                    {
                        var giftCard = own.GiftCards.Find(r.CardCode);
                        return new GetGiftCardForCashResponse { Result = giftCard != null, GiftCardsModel = giftCard };
                    }

                case AddOrUpdateGiftCardRequest r:
                    own.GiftCards.AddOrUpdate(r.GiftCardsModel);
                    own.SaveChanges();
                    return new AddOrUpdateGiftCardResponse { Result = true };

                case GetCouponForCashRequest r:
                    {
                        var coupon = own.Coupons.Find(r.Code);
                        return new GetCouponForCashResponse { Result = coupon != null, CouponModel = coupon };
                    }

                case GetBagRequest r:
                    return new GetBagResponse { Result = true, Bags = own.Bags.Where(b => b.BalanceGroup == r.BalanceGroup && b.Bag == r.Bag).ToList() };
            }

            throw new NotSupportedException(request.GetType().Name);
        }

        /// <summary>The numerations of this type; the first is made when there is none.</summary>
        private static IQueryable<Numerations> numerations(StandInEntities own, NumerationType type)
        {
            if (!own.Numerations.Any(n => n.Type == type))
            {
                own.Numerations.Add(new Numerations { Type = type, Name = type.ToString(), Prefix = "", Number = 1, CashOperation = true });
                own.SaveChanges();
            }
            return own.Numerations.Where(n => n.Type == type);
        }

        /// <summary>
        /// Moves the numeration past the numbers its documents already have: the invoice is
        /// written under the number it was shown, without taking it.
        /// </summary>
        private static void skipUsed(DatabaseEntities central, StandInEntities own, Numerations numeration)
        {
            for (var code = numeration.GetNumerationCode(); central.Documents.Any(d => d.NumerationID == numeration.ID && d.Code == code); code = numeration.GetNumerationCode())
            {
                numeration.Number++;
            }
            own.SaveChanges();
        }

        private static DocumentsModel model(DatabaseEntities central, Documents document, bool withLines)
        {
            var model = document.ConvertTo<DocumentsModel>();
            model.DocumentCode = document.Code;
            model.DocumentType = (DocumentType)document.Type;
            model._warehouseId = document.WarehouseId ?? 0;
            model.Customer = central.Customers.Find(document.CustomerId ?? 0)?.ConvertTo<CustomerModel>();
            if (withLines)
            {
                model.DocLinesModel = central.DocumentLines.Where(l => l.DocumentId == document.ID).ToList().Select(l =>
                {
                    var line = l.ConvertTo<DocumentLinesModel>();
                    line.DocLineType = (DocumentLineType)l.LineType;
                    line.UnitPrice = l.PriceUnit;
                    line.TotalLineVat = l.TotalLine;
                    return line;
                }).ToList();
            }
            return model;
        }

        /// <summary>Writes the document, and those of its lines that are new.</summary>
        private static void save(DatabaseEntities central, DocumentsModel model)
        {
            var document = central.Documents.Find(model.ID) ?? central.Documents.Add(new Documents());
            document.PopulateWith(model);
            document.Code = model.DocumentCode;
            document.Type = (int)model.DocumentType;
            document.WarehouseId = model._warehouseId;
            document.CustomerId = model.Customer?.ID;
            central.SaveChanges();

            foreach (var line in model.DocLinesModel.Where(l => l.ID == 0))
            {
                var row = line.ConvertTo<DocumentLines>();
                row.DocumentId = document.ID;
                row.LineType = (int)line.DocLineType;
                row.PriceUnit = line.UnitPrice;
                row.TotalLine = line.TotalLineVat;
                central.DocumentLines.Add(row);
            }
            central.SaveChanges();
        }
    }
}
