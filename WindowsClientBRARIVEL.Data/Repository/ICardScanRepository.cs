/*
 * Declares how card reads are stored, together with their qualifications and applet data.
 * CardScanService hands each of its own calls to one of these methods. In the generic list
 * methods, the caller's type argument chooses between full reads and BRARIVELAppletDataLite rows.
 */
using System;
using System.Collections.Generic;
using WindowsClientBRARIVEL.Model;

namespace WindowsClientBRARIVEL.Data.Repository {
    /// <summary>
    /// Stores card reads and their qualifications and applet data.
    /// </summary>
    public interface ICardScanRepository {
        BRARIVELAppletData GetById(Guid id);
        BRARIVELAppletData GetByQRText(string qrText);
        BRARIVELAppletData Create(BRARIVELAppletData entity);
        void Update(BRARIVELAppletData entity);
        void UpdateCardScanStatus(Guid Id, CardScanStatus cardScanStatus, string rejectedMessage);
        void MarkCardScanAsViewed(Guid Id);
        void UpdateThirdPartyApplet(ThirdPartyAppletData entity);
        void DeleteById(Guid id);
        void DeleteAll();
        List<T> GetAll<T>();
        List<T> GetAllByStatus<T>(CardScanStatus cardScanStatus);
        /// <summary>
        /// A null filterText applies no text match. The tests expect filter and status All to lift
        /// both the date limit and the status limit.
        /// </summary>
        List<T> GetAllByFilter<T>(FilterBy filter, SortBy sortBy, CardScanStatus cardScanStatus, string filterText = null);
        int GetNoOfRejected();
        int GetNoOfPending();
        int GetNoOfNewSuccessful();
        /// <summary>
        /// This takes a count of days. CardScanService passes a RetentionOption.Period cast to int,
        /// so ThreeMonths arrives here as 90.
        /// </summary>
        void DeleteByAge(int days);
    }
}
