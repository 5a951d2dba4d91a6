/*
 * Stores and queries card scan records in an Entity Framework database, translating between the
 * application's applet data types and the database entity types with an AutoMapper mapper that
 * each repository instance builds once. Every method opens its own short-lived BRARIVELContext, so
 * calls share no tracked entities, and results are mapped out before the context is disposed.
 * Create fills in missing ids before mapping and saving, and Update is a delete followed by a
 * create. The listing methods build one query from the status, the date window, the sort order and
 * the search text, then materialise it and map it to whatever type the caller asks for.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using WindowsClientBRARIVEL.Data.Model;
using WindowsClientBRARIVEL.Model;
using RPL.SmartcardSDK.Models;
using System.Text.RegularExpressions;

namespace WindowsClientBRARIVEL.Data.Repository {

    public class CardScanRepository : ICardScanRepository {

        /// <summary>
        /// Built in the constructor and only read after that; every Map call in this class depends
        /// on the maps configured there.
        /// </summary>
        private IMapper mapper;

        public CardScanRepository() {
            var config = new MapperConfiguration(cfg => {
                // The applet data's CardQualifications list is paired with the database entity's
                // Competences collection. The reverse map fills CardQualifications from
                // Competences when reading back.
                cfg.CreateMap<BRARIVELAppletData, DBCardScan>()
                 .ForMember(m => m.Competences, opt => opt.MapFrom(src => src.CardQualifications))
                 .ReverseMap()
                 .ForMember(m => m.CardQualifications, opt => opt.MapFrom(src => src.Competences))
                 .ReverseMap();
                // The item-level maps let the qualification and third-party applet collections be
                // mapped element by element inside the card scan map.
                cfg.CreateMap<CardQualification, DBCompetence>().ReverseMap();
                cfg.CreateMap<ThirdPartyAppletData, DBThirdPartyAppletData>().ReverseMap();
                // The lite type is configured only as a target of the database entity, for use
                // with the generic list methods.
                cfg.CreateMap<DBCardScan, BRARIVELAppletDataLite>();
            });
            mapper = config.CreateMapper();
        }

        public BRARIVELAppletData GetById(Guid id) {
            using (var brarivelContext = new BRARIVELContext()) {
                // When no row matches, FirstOrDefault yields null, and that null is what gets
                // passed to the mapper.
                return mapper.Map<BRARIVELAppletData>(brarivelContext.CardScans.Where(p => p.Id == id).FirstOrDefault());
            }
        }

        public BRARIVELAppletData GetByQRText(string qrText) {
            using (var brarivelContext = new BRARIVELContext()) {
                // There is no ordering, so if several rows share the same QR text, which one is
                // returned is not fixed.
                return mapper.Map<BRARIVELAppletData>(brarivelContext.CardScans.Where(p => p.QRText == qrText).FirstOrDefault());
            }
        }

        public BRARIVELAppletData Create(BRARIVELAppletData entity) {
            // Null input returns null without opening a context.
            if (entity == null) {
                return null;
            }

            // Guarantees QRInfo is present before mapping.
            if (entity.QRInfo == null) {
                entity.QRInfo = new QRCodeMemberInfo();
            }

            // The caller's object is changed in place, so after the call it carries the generated
            // id.
            if (entity.Id == Guid.Empty) {
                entity.Id = Guid.NewGuid();
            }

            // Each child without an id gets one here, before mapping, so the mapped database rows
            // already carry their keys when they are added.
            if (entity.CardQualifications != null) {
                foreach (CardQualification p in entity.CardQualifications) {
                    if(p.ID == Guid.Empty) {
                        p.ID = Guid.NewGuid();
                    }
                }
            }

            if (entity.ThirdPartyAppletsData != null) {
                foreach (ThirdPartyAppletData p in entity.ThirdPartyAppletsData) {
                    if (p.Id == Guid.Empty) {
                        p.Id = Guid.NewGuid();
                    }
                }
            }

            // Mapping happens only after every id has been filled in, so dbEntity and the caller's
            // object agree on keys.
            var dbEntity = mapper.Map<DBCardScan>(entity);
            using (var brarivelContext = new BRARIVELContext()) {
                brarivelContext.CardScans.Add(dbEntity);
                brarivelContext.SaveChanges();
            }

            // The result is mapped back from the saved entity, so it reflects the state after
            // SaveChanges.
            return mapper.Map<BRARIVELAppletData>(dbEntity);
        }

        public void Update(BRARIVELAppletData entity) {
            // The delete and the create each run in their own context and commit separately. The
            // record keeps its id because Create only generates one when Id is empty.
            this.DeleteById(entity.Id);
            this.Create(entity);
        }

        /// <summary>
        /// An unknown id is ignored. The rejected message is written with whatever value is passed,
        /// regardless of the status.
        /// </summary>
        public void UpdateCardScanStatus(Guid Id, CardScanStatus cardScanStatus, string rejectedMessage) {
            using (var brarivelContext = new BRARIVELContext()) {
                var dbEntity = brarivelContext.CardScans.Where(p => p.Id == Id).FirstOrDefault();
                if (dbEntity != null) {
                    dbEntity.CardScanStatus = cardScanStatus;
                    dbEntity.RejectedMessage = rejectedMessage;
                    brarivelContext.SaveChanges();
                }
            }
        }

        public void MarkCardScanAsViewed(Guid Id) {
            using (var brarivelContext = new BRARIVELContext()) {
                var dbEntity = brarivelContext.CardScans.Where(p => p.Id == Id).FirstOrDefault();
                if (dbEntity != null) {
                    // This flag is what GetNoOfNewSuccessful uses to exclude successful scans that
                    // have already been seen.
                    dbEntity.Viewed = true;
                    brarivelContext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Only Details is copied onto the stored row, and an unknown id does nothing.
        /// </summary>
        public void UpdateThirdPartyApplet(ThirdPartyAppletData entity) {
            using (var brarivelContext = new BRARIVELContext()) {
                var dbThirdPartyAppletData = brarivelContext.ThirdPartyApplets.Where(p => p.Id == entity.Id).FirstOrDefault();
                if (dbThirdPartyAppletData != null) {
                    dbThirdPartyAppletData.Details = entity.Details;
                    brarivelContext.SaveChanges();
                }
            }
        }

        public void DeleteById(Guid id) {
            using (var brarivelContext = new BRARIVELContext()) {
                var entity = brarivelContext.CardScans.Where(p => p.Id == id).FirstOrDefault();
                if (entity != null) {
                    brarivelContext.CardScans.Remove(entity);
                    brarivelContext.SaveChanges();
                }
            }
        }

        public void DeleteAll() {
            using (var brarivelContext = new BRARIVELContext()) {
                // The set's rows are handed to RemoveRange, and a single SaveChanges then commits
                // the deletion.
                brarivelContext.CardScans.RemoveRange(brarivelContext.CardScans);
                brarivelContext.SaveChanges();
            }
        }

        public List<T> GetAll<T>() {
            using (var brarivelContext = new BRARIVELContext()) {
                // T must have a configured map from DBCardScan. The query is enumerated by the
                // mapper while the context is still open.
                return mapper.Map<IQueryable<DBCardScan>, List<T>>(brarivelContext.CardScans);
            }
        }

        public List<T> GetAllByStatus<T>(CardScanStatus cardScanStatus) {
            using (var brarivelContext = new BRARIVELContext()) {
                return mapper.Map<IQueryable<DBCardScan>, List<T>>(brarivelContext.CardScans.Where(p => p.CardScanStatus == cardScanStatus));
            }
        }

        public List<T> GetAll<T>(SortBy sortBy, CardScanStatus cardScanStatus) {
            using (var brarivelContext = new BRARIVELContext()) {
                IQueryable<DBCardScan> data;
                // The All status means no status filter is applied.
                if (!cardScanStatus.Equals(CardScanStatus.All)) {
                    data = brarivelContext.CardScans.Where(p => p.CardScanStatus == cardScanStatus);
                } else {
                    data = brarivelContext.CardScans;
                }

                switch (sortBy) {
                    case SortBy.ExpiryDateAsc:
                        data = data.OrderBy(p => p.ExpiryDate);
                    break;
                    case SortBy.ExpiryDateDesc:
                        data = data.OrderByDescending(p => p.ExpiryDate);
                    break;
                    case SortBy.NameAsc:
                        data = data.OrderBy(p => p.Surname);
                    break;
                    case SortBy.NameDesc:
                        data = data.OrderByDescending(p => p.Surname);
                    break;
                    case SortBy.DateAsc:
                        data = data.OrderBy(p => p.CreatedDate);
                    break;
                    case SortBy.DateDesc:
                        data = data.OrderByDescending(p => p.CreatedDate);
                    break;
                    case SortBy.Default:
                        // Default orders by the status's underlying enum value, from highest to
                        // lowest. Any unlisted sort leaves whatever order the database returns.
                        data = data.OrderByDescending(p => p.CardScanStatus);
                    break;
                    default:
                    break;
                }

                // ToList runs the query inside the using block, before the context is disposed.
                return mapper.Map<List<DBCardScan>, List<T>>(data.ToList());
            }
        }

        public List<T> GetAllByFilter<T>(FilterBy filter, SortBy sortBy, CardScanStatus cardScanStatus, string filterText = null) {
            using (var brarivelContext = new BRARIVELContext()) {
                IQueryable<DBCardScan> data = null;
                if (filter.Equals(FilterBy.All)) {
                    if (!cardScanStatus.Equals(CardScanStatus.All)) {
                        data = brarivelContext.CardScans.Where(p => p.CardScanStatus == cardScanStatus);
                    } else {
                        data = brarivelContext.CardScans;
                    }
                } else {
                    // Every window starts at midnight today. For example, Last3Days on day D gives
                    // midnight of D minus 3, so scans from that whole day onward pass. Any other
                    // non-All filter keeps midnight today, so only today's scans pass.
                    DateTime fromDateTime = DateTime.Today;
                    switch (filter) {
                        case FilterBy.Last3Days:
                            fromDateTime = fromDateTime.AddDays(-3);
                            break;
                        case FilterBy.Week:
                            fromDateTime = fromDateTime.AddDays(-7);
                            break;
                        case FilterBy.Month:
                            fromDateTime = fromDateTime.AddMonths(-1);
                            break;
                    }

                    if (!cardScanStatus.Equals(CardScanStatus.All)) {
                        data = brarivelContext.CardScans.Where(p => p.CreatedDate.CompareTo(fromDateTime) >= 0 && p.CardScanStatus == cardScanStatus);
                    } else {
                        data = brarivelContext.CardScans.Where(p => p.CreatedDate.CompareTo(fromDateTime) >= 0);
                    }
                }

                // Unlike GetAll, this switch has no Default case, so SortBy.Default leaves the
                // rows unsorted.
                switch (sortBy) {
                    case SortBy.ExpiryDateAsc:
                        data = data.OrderBy(p => p.ExpiryDate);
                    break;
                    case SortBy.ExpiryDateDesc:
                        data = data.OrderByDescending(p => p.ExpiryDate);
                    break;
                    case SortBy.NameAsc:
                        data = data.OrderBy(p => p.Surname);
                    break;
                    case SortBy.NameDesc:
                        data = data.OrderByDescending(p => p.Surname);
                    break;
                    case SortBy.DateAsc:
                        data = data.OrderBy(p => p.CreatedDate);
                    break;
                    case SortBy.DateDesc:
                        data = data.OrderByDescending(p => p.CreatedDate);
                    break;
                    default:
                    break;
                }

                // Null or empty text applies no search. Otherwise the text is lowercased and its
                // spaces are removed, then matched as a substring of title, initial, surname and
                // registration number joined without spaces. The search is applied after ordering
                // and keeps that order.
                if(!string.IsNullOrEmpty(filterText)) {
                    filterText = filterText.ToLower();
                    filterText = Regex.Replace(filterText, " ", "");
                    data = data.Where(p => (p.Title + p.Initial + p.Surname + p.RegNo).ToLower().Contains(filterText));
                }

                // The search condition is composed into the same query, so filtering, ordering and
                // searching all run as one database query here.
                return mapper.Map<List<DBCardScan>, List<T>>(data.ToList());
            }
        }

        public int GetNoOfRejected() {
            using (var brarivelContext = new BRARIVELContext()) {
                // The matching rows are loaded and then counted in memory, rather than counted by
                // the database.
                return brarivelContext.CardScans.Where(p => p.CardScanStatus == CardScanStatus.Failed).ToList().Count;
            }
        }

        public int GetNoOfPending() {
            using (var brarivelContext = new BRARIVELContext()) {
                return brarivelContext.CardScans.Where(p => p.CardScanStatus == CardScanStatus.Pending).ToList().Count;
            }
        }

        public int GetNoOfNewSuccessful() {
            using (var brarivelContext = new BRARIVELContext()) {
                // "New" means successful and not yet marked as viewed through
                // MarkCardScanAsViewed.
                return brarivelContext.CardScans.Where(p => p.CardScanStatus == CardScanStatus.Success && !p.Viewed).ToList().Count;
            }
        }

        public void DeleteByAge(int days) {
            using (var brarivelContext = new BRARIVELContext()) {
                // The cut-off is midnight, days days ago. For example, days = 30 removes every
                // scan created before midnight thirty days back, and a negative value moves the
                // cut-off into the future.
                var fromDateTime = DateTime.Today.AddDays(-days);
                foreach (var entity in brarivelContext.CardScans.Where(p => p.CreatedDate < fromDateTime)) {
                    brarivelContext.CardScans.Remove(entity);
                }
                // A single SaveChanges commits every removal marked in the loop.
                brarivelContext.SaveChanges();
            }
        }
    }
}
