/*
 * Declares the card-scan store contract: create, fetch by Guid or QR text, filtered and sorted
 * listings, dashboard totals, status changes, deletion and age-based purging.
 */
using WindowsClientBRARIVEL.Data;
using WindowsClientBRARIVEL.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace WindowsClientBRARIVEL.Services
{
    public interface ICardScanService
    {
        void Create(BRARIVELAppletData entity);
        BRARIVELAppletData GetById(Guid Id);
        BRARIVELAppletData GetByQRText(string qrText);
        List<T> GetAll<T>();
        List<T> GetAllByStatus<T>(CardScanStatus cardScanStatus);
        /// <summary>
        /// filterText is optional and defaults to null when a caller passes only the filter, sort
        /// order and status.
        /// </summary>
        List<T> GetCardScans<T>(FilterBy filter, SortBy sortBy, CardScanStatus cardScanStatus, string filterText = null);
        DashboardStats GetDashboardStats();
        void Update(BRARIVELAppletData entity);
        void UpdateCardScanStatus(Guid Id, CardScanStatus cardScanStatus, string rejectedMessage);
        void MarkCardScanAsViewed(Guid Id);
        void Delete(Guid id);
        void DeleteAll();
        void UpdateThirdPartyApplet(ThirdPartyAppletData entity);
        void PurgeByAge(RetentionOption.Period period);
    }
}
