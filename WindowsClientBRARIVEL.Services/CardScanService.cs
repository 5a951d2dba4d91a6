/*
 * Forwards card-read operations to a single ICardScanRepository, so the example program and the
 * view models given this service reach storage only through it. The repository is built in the
 * constructor, and each method passes its arguments on unchanged. Only two methods combine or
 * convert anything: GetDashboardStats gathers three separate counts into one object, and
 * PurgeByAge turns a retention period into a count of days.
 */
using System;
using System.Collections.Generic;
using WindowsClientBRARIVEL.Data.Repository;
using WindowsClientBRARIVEL.Model;

namespace WindowsClientBRARIVEL.Services
{
    /// <summary>
    /// Hands each storage operation on to the card scan repository.
    /// </summary>
    public class CardScanService : ICardScanService
    {
        private ICardScanRepository _cardScanRepository;

        /// <summary>
        /// Each instance builds its own CardScanRepository, and no other repository can be passed
        /// in, so the tests reach the store through this constructor too.
        /// </summary>
        public CardScanService()
        {
            _cardScanRepository = new CardScanRepository();
        }

        public void Create(BRARIVELAppletData entity)
        {
            // The repository returns the stored entity, but it is dropped here. Callers rely on
            // Create filling Id and the child ids on the object they passed, as the tests check.
            _cardScanRepository.Create(entity);
        }

        public BRARIVELAppletData GetById(Guid Id)
        {
            return _cardScanRepository.GetById(Id);
        }

        public BRARIVELAppletData GetByQRText(string qrText)
        {
            return _cardScanRepository.GetByQRText(qrText);
        }

        public List<T> GetAll<T>()
        {
            return _cardScanRepository.GetAll<T>();
        }

        public List<T> GetAllByStatus<T>(CardScanStatus cardScanStatus)
        {
            return _cardScanRepository.GetAllByStatus<T>(cardScanStatus);
        }

        public List<T> GetCardScans<T>(FilterBy filter, SortBy sortBy, CardScanStatus cardScanStatus, string filterText = null)
        {
            return _cardScanRepository.GetAllByFilter<T>(filter, sortBy, cardScanStatus, filterText);
        }

        public DashboardStats GetDashboardStats()
        {
            // Each count is a separate repository query. The tests expect a read with status
            // Success or Successful to count as new only while it is unviewed; Completed reads
            // count in none of the three.
            return new DashboardStats
            {
                NoOfRejected = _cardScanRepository.GetNoOfRejected(),
                NoOfPending = _cardScanRepository.GetNoOfPending(),
                NoOfNewSuccessful = _cardScanRepository.GetNoOfNewSuccessful()
            };
        }

        public void Update(BRARIVELAppletData entity)
        {
            _cardScanRepository.Update(entity);
        }

        public void UpdateCardScanStatus(Guid Id, CardScanStatus cardScanStatus, string rejectedMessage)
        {
            _cardScanRepository.UpdateCardScanStatus(Id, cardScanStatus, rejectedMessage);
        }

        public void MarkCardScanAsViewed(Guid Id)
        {
            _cardScanRepository.MarkCardScanAsViewed(Id);
        }

        public void Delete(Guid id)
        {
            _cardScanRepository.DeleteById(id);
        }

        public void DeleteAll()
        {
            _cardScanRepository.DeleteAll();
        }

        public void UpdateThirdPartyApplet(ThirdPartyAppletData entity)
        {
            _cardScanRepository.UpdateThirdPartyApplet(entity);
        }

        /// <summary>
        /// A period's value is its number of days.
        /// </summary>
        public void PurgeByAge(RetentionOption.Period period)
        {
            // With Week, the tests keep reads aged 0 and 6 days and lose those aged 8 and 40.
            _cardScanRepository.DeleteByAge((int)period);
        }
    }
}
