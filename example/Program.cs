/*
 * Loads card reads from a JSON file into the store through CardScanService, then prints what the
 * dashboard, SkillSight and CourseSight view models compute from them. Crash reporting is set up
 * before the loop, so a read that fails to store is reported and skipped rather than ending the
 * run. Each read is fetched again by id after Create, and the later steps use those stored copies
 * instead of the parsed objects.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using WindowsClientBRARIVEL.Model;
using WindowsClientBRARIVEL.Services;
using WindowsClientBRARIVEL.Services.Utils;
using WindowsClientBRARIVEL.ViewModels.Windows;

namespace WindowsClientBRARIVEL.Example
{
    /// <summary>
    /// Does the host's part for the libraries: stores the card reads of a JSON file, then shows
    /// what the dashboard, SkillSight and CourseSight pages compute from them.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The program accepts the reads file plus an optional filter text. Any other count of
            // arguments prints the usage line and exits with 2.
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: Example.exe READS.json [FILTER_TEXT]");
                return 2;
            }
            // The key is read from appSettings. The catch below reports through this logger, so it
            // is set up before the first read is stored.
            RayGunLogger.Init(ConfigurationManager.AppSettings["RaygunAPIKey"], null);
            var service = new CardScanService();

            var stored = new List<BRARIVELAppletData>();
            foreach (var read in JsonConvert.DeserializeObject<List<BRARIVELAppletData>>(File.ReadAllText(args[0])))
            {
                try
                {
                    service.Create(read);
                    // Create fills the read's Id in place, which makes this lookup possible. The
                    // copy returned carries the fields the store sets, such as the audit stamps.
                    stored.Add(service.GetById(read.Id));
                }
                catch (Exception e)
                {
                    // GetBaseException gives the innermost cause, for example the database error
                    // behind an Entity Framework wrapper, rather than the outer message.
                    Console.WriteLine("Could not store the read of {0}: {1}", read.RegNo, e.GetBaseException().Message);
                    RayGunLogger.Send(e, "The card read could not be stored.");
                }
            }

            // Without a second argument, FilterText stays null and the heading below leaves out
            // the match text.
            var dashboard = new DashboardPageViewModel(service) { FilterText = args.Length > 1 ? args[1] : null };
            Console.WriteLine("Dashboard, completed reads{0}:", dashboard.FilterText == null ? string.Empty : " matching \"" + dashboard.FilterText + "\"");
            foreach (var card in dashboard.CompletedCardScanCollection)
                Console.WriteLine("  {0} | {1} | {2}", card.FullName, card.RegNo, card.CardScanStatus);

            // These counts come straight from the service, so FilterText does not limit them and
            // they cover every stored read, not only those loaded by this run.
            var stats = service.GetDashboardStats();
            Console.WriteLine("Rejected: {0}, pending: {1}, new successful: {2}", stats.NoOfRejected, stats.NoOfPending, stats.NoOfNewSuccessful);

            // Only reads that have SkillSight data get a SkillSight view model, which is given
            // that data and the read's number.
            foreach (var read in stored.Where(r => r.HasSkillSight))
            {
                var skillSight = new SkillSightViewModel(service) { AppletData = read.SkillSightData, BrarivelNumber = read.RegNo };
                skillSight.LoadAppletData();
                PrintSkillSight(read, skillSight);
                skillSight.LoadMoreExecute();
                // If OfflineRead is set after Load More, the list is printed again and tagged as
                // after Load More. Otherwise only a note naming the SkillSight API from the
                // settings is printed.
                if (skillSight.OfflineRead)
                    PrintSkillSight(read, skillSight);
                else
                    Console.WriteLine("  (no more records from the SkillSight API at {0})", ConfigSettings.SkillSightAPI);
            }

            // CourseSight mirrors the SkillSight step but has no Load More step; its dates print
            // as day/month/year.
            foreach (var read in stored.Where(r => r.HasCourseSight))
            {
                var courseSight = new CourseSightViewModel(service) { AppletData = read.CourseSightData, BrarivelNumber = read.RegNo };
                courseSight.LoadAppletData();
                Console.WriteLine("CourseSight for {0}: {1}", read.RegNo, courseSight.TrainingResultSummary);
                foreach (var course in courseSight.TrainingResultList)
                    Console.WriteLine("  {0} | {1} | completed {2:dd/MM/yyyy} | expires {3:dd/MM/yyyy}", course.CourseTitle, course.TrainingProvider, course.AchievementDate, course.ExpiryDate);
            }
            // The exit code is 0 even when some reads could not be stored; those reads are only
            // reported.
            return 0;
        }

        private static void PrintSkillSight(BRARIVELAppletData read, SkillSightViewModel skillSight)
        {
            // The same flag that decides the reload above also decides whether the heading carries
            // the after Load More tag.
            Console.WriteLine("SkillSight for {0}{1}: {2}", read.RegNo, skillSight.OfflineRead ? " after Load More" : string.Empty, skillSight.TrainingResultSummary);
            foreach (var course in skillSight.TrainingResultList)
                Console.WriteLine("  {0} | {1} | {2} | {3}", course.CourseTitle, course.Provider, course.Category, course.ExpiryStr);
        }
    }
}
