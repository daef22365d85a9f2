/*
 * Imports the bundled service content into the local database at startup and reports progress to
 * the page while it does so. After construction, InitializeAsync opens the database connection. It
 * then walks each posting in the install package's manifest: a posting whose stored FileHash
 * matches is skipped, and otherwise the service, its audio files and finally the posting row are
 * saved. Each posting advances the shared processed counter exactly once, whether it was skipped,
 * failed or imported, and the percentage is recomputed from that counter. When the loop ends, the
 * page switches to its completed state, enables HomePageCommand and persists a flag in the
 * application properties.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using MimeTor.Util;
using MimeTor.Services;
using MimeTor.PageModels.Base;
using MimeTor.Data;
using MimeTor.Models;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace MimeTor.PageModels
{
  public class ProgressViewModel : PageModelBase
  {
    #region Backing Fields

    /// <summary>
    /// Fraction of postings handled, from 0 to 1 rather than 0 to 100; for example, 3 of 4 postings
    /// gives 0.75.
    /// </summary>
    private double _progressPercent = 0;
    private string _progressTitleText = "Preparing App...";
    private string _progressInfoText = "We need to take care of a few things here at the start in order to give you the best app experience in the future.";
    private string _continueButtonText = " ";
    /// <summary>
    /// Gates NavigateToHomePage and becomes true only after PopulateSermonDatabase has walked every
    /// posting.
    /// </summary>
    private bool _canContinue = false;
    private double _introVideoScale = 1;
    private ICommand _homePageCommand;

    #endregion

    #region Services

    private INavigationService _navigationService;
    private IBlobService _blobService;
    private IDatabaseService _databaseService;

    #endregion

    #region Database

    /// <summary>
    /// Null until InitDbConnection assigns it from the database service.
    /// </summary>
    private BtContentDatabase _db;

    #endregion

    #region Properties
    public double ProgressPercent
    {
      get => _progressPercent;
      set => SetProperty(ref _progressPercent, value);
    }
    public string ProgressTitleText
    {
      get => _progressTitleText;
      set => SetProperty(ref _progressTitleText, value);
    }
    public string ProgressInfoText
    {
      get => _progressInfoText;
      set => SetProperty(ref _progressInfoText, value);
    }
    public string ContinueButtonText
    {
      get => _continueButtonText;
      set => SetProperty(ref _continueButtonText, value);
    }
    public bool CanContinue
    {
      get => _canContinue;
      set => SetProperty(ref _canContinue, value);
    }
    public double IntroVideoScale
    {
      get => _introVideoScale;
      set => SetProperty(ref _introVideoScale, value);
    }
    public ICommand HomePageCommand
    {
      get => _homePageCommand;
      set => SetProperty(ref _homePageCommand, value);
    }

    #endregion

    #region Private fields
    /// <summary>
    /// Number of postings in the manifest, used as the divisor in UpdatePercentage; with no
    /// postings the loop never runs, so it is never divided by.
    /// </summary>
    private int _TotalRecords;
    private int _recordsProcessed;
    #endregion
    #region Constructors

    public ProgressViewModel(
      INavigationService navigationService,
      IBlobService blobService,
      IDatabaseService databaseService
      )
    {
      _navigationService = navigationService;
      _blobService = blobService;
      _databaseService = databaseService;

      HomePageCommand = new Command(NavigateToHomePage);
      // Computed once from the main display's size at construction.
      IntroVideoScale = CalculateIntroVideoScale();
     
    }

    #endregion

    #region Overrides

    /// <summary>
    /// We override InitializeAsync in order to open the database and
    /// populate it with the service content as soon as possible at startup.
    /// </summary>
    public override async Task InitializeAsync(object navigationData = null)
    {
      // The connection must be open before population starts, since PopulateSermonDatabase reads
      // and writes through _db.
      await InitDbConnection();
      await PopulateSermonDatabase();
    }
    #endregion

    #region Private Methods

    private async Task PopulateSermonDatabase()
    {
      ServicesInstallPackage package = StaticAssets.Main.GetServicesInstallPackage();
      ContentManifest cm = package.Manifest;
      _TotalRecords = cm.Postings.Count();

      foreach (PostingItem pItem in cm.Postings)
      {
        // Looks up the stored posting with the same ServiceId; an unchanged FileHash means the
        // service was already imported, so it is only counted and skipped.
        PostingItem existingItem = await _db.GetItemAsync<PostingItem>(x => x.ServiceId == pItem.ServiceId);

        if (existingItem != null && pItem.FileHash == existingItem.FileHash)
        {
          _recordsProcessed++; UpdatePercentage();
          continue;
        }

        //First insert the Service, and then the attached AudioFiles. Note that we want to do this every time
        // the user updates the app or app gets installed.
        try
        {
          // A service that fails to import leaves its posting row unsaved, so a later refresh
          // from the content storage imports it.
          Service s = package.GetServiceById(pItem.ServiceId);

          //remove the html 
          if (!String.IsNullOrEmpty(s.Letter))
          {

            // Strips tags non-greedily before decoding entities, so escaped text such as
            // "&lt;b&gt;" survives as literal "<b>" rather than being removed as a tag.
            s.HtmlFreeLetter = Regex.Replace(s.Letter, @"<.*?>", string.Empty);
            s.HtmlFreeLetter = WebUtility.HtmlDecode(s.HtmlFreeLetter);

          }

          //add or update
          await _db.SaveItemAsync<Service>(s, x => x.ServiceId == s.ServiceId);
          // Audio files are optional; a service without them saves only its own row.
          if (s.AudioFiles != null)
          {
            foreach (TabernacleAudio ta in s.AudioFiles)
            {
              await _db.SaveItemAsync<TabernacleAudio>(ta, x => x.TabernacleAudioId == ta.TabernacleAudioId);
            }
          }
        }
        catch (Exception e)
        {
          // The failed posting is logged and counted as processed so progress still reaches its
          // total, but its posting row is not written.
          App.Log.Error(e, "Importing service {0} failed", pItem.ServiceId);
          _recordsProcessed++; UpdatePercentage();
          continue;
        }
        // A posting seen for the first time is added; one whose hash changed updates the existing
        // row.
        if (existingItem == null)
          await _db.SaveItemAsync<PostingItem>(pItem, x => x.ServiceId == pItem.ServiceId);
        else
          await _db.UpdateItemAsync<PostingItem>(pItem);

        _recordsProcessed++; UpdatePercentage();

      }
      // Set explicitly so the bar shows complete even when the manifest has no postings and
      // UpdatePercentage was never called.
      ProgressPercent = 1;
      CanContinue = true;
      ProgressTitleText = "Preparation Completed!";
      ProgressInfoText = "We needed to take care of a few things here at the start in order to give you the best app experience in the future.";
      ContinueButtonText = "continue";
      // SavePropertiesAsync persists the flag so it survives an app restart.
      Application.Current.Properties["downloaded-initial-batch-v2"] = true;
      await Application.Current.SavePropertiesAsync();
    }
    private void UpdatePercentage()
    {
      ProgressPercent = Convert.ToDouble(_recordsProcessed) / Convert.ToDouble(_TotalRecords);
    }
    private async Task InitDbConnection()
    {
      _db = await _databaseService.GetInstance();
    }
    /// <summary>
    /// Returns a scale for the portrait 1080x1920 intro video from how the screen's aspect ratio
    /// compares to it. For a 1080x2340 screen, horizontalFitScale is 2.167 / 1.778 ≈ 1.22 and
    /// verticalFitScale is 0.462 / 0.5625 ≈ 0.82, so the larger value, 1.22, is passed to Between
    /// with the bounds 1 and 2.
    /// </summary>
    private double CalculateIntroVideoScale()
    {
      double minScale = 1, maxScale = 2;

      double vidWidth = 1080, vidHeight = 1920;

      double vidAspectHorizontal = vidHeight / vidWidth;
      double vidAspectVertical = vidWidth / vidHeight;

      double screenAspectHorizontal = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Width;
      double screenAspectVertical = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Height;


      double horizontalFitScale = screenAspectHorizontal / vidAspectHorizontal;
      double verticalFitScale = screenAspectVertical / vidAspectVertical;

      return Math.Max(horizontalFitScale, verticalFitScale).Between(minScale, maxScale);
    }

    /// <summary>
    /// Does nothing until population has finished, so tapping the button early has no effect.
    /// </summary>
    private async void NavigateToHomePage()
    {
      if (CanContinue)
      {
        // Navigate to the PageModel/Page that is the Main application Menu
        await _navigationService.NavigateToAsync<MainPageModel>(null, true);
      }
    }

    #endregion

  }
}
