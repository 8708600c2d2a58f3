/*
 * Hosts a running survey in a HybridWebView and ties it to the shared Locator.Survey and
 * Locator.Microphone objects. The constructor subscribes page handlers to Locator.Survey events
 * through SetCallbacks, and CloseDown, reached only through Back, removes them again before the
 * page is popped. Survey HTML comes from Locator.Survey and is loaded by BeginSurvey, which also
 * resets the timeout state. From then on the overridden tick compares seconds elapsed since
 * webview.StartTime against the configured timeouts and either auto-submits or shows a timeout
 * popup; WebServer.PauseTimer is paused around dialogs and continued afterwards. Click strings
 * from the page are routed by prefix to media upload, deletion or signature saving, with files
 * recorded in Locator.Survey.Attachments by field id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using System.Linq;

using SolvaTix;
using SymeMex.UI.Controls;

using Xamarin.Forms;

using Plugin.Media;
using Plugin.Media.Abstractions;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SymeMex.Models;
using SymeMex.Operations.Services;

namespace SymeMex.UI
{
	
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class SurveyUI : Base, ISurveyUI 
	{
  /// <summary>
  /// Static, so it is shared by every instance of this page; the constructor sets it back to false.
  /// </summary>
  public static bool Closing {get; set;}
  /// <summary>
  /// Wires the hardware back button to Back_Click so that leaving can ask for confirmation, then
  /// subscribes the Locator.Survey events before anything else can raise them.
  /// </summary>
  public SurveyUI()
  {
   InitializeComponent ();
   SetFullScreen ();
   EnableBackButtonOverride = true;
   CustomBackButtonAction = Back_Click;
   DrabeTor.Info ("---------------------------");
   DrabeTor.Info ("SurveyUI");
   DrabeTor.Info ("---------------------------");
   // A new view is created only when the XAML did not already supply one; actions raised by the
   // page are handed to Locator.Survey.DoHandleClick.
   if (webview == null) webview = new HybridWebView ();
   webview.RegisterAction (Locator.Survey.DoHandleClick);
   SetCallbacks ();
   Closing = false;
   // Seeds the countdown that AutoSendResponses decrements once per finished survey.
   nResponseOn = Settings.Instance.SyncNoResponses;
   if (Settings.Instance.DemoMode)
   {
    MessageDemoSurvey ();
   }
  }
  /// <summary>
  /// Number of completed surveys left before the next automatic upload; it is reset to
  /// Settings.Instance.SyncNoResponses each time it reaches zero.
  /// </summary>
  private int nResponseOn;
  /// <summary>
  /// EnteringFrom records which screen led back here, and each case resumes the survey in its own
  /// way.
  /// </summary>
  protected override void OnAppearing()
  {
   base.OnAppearing();
   DrabeTor.Info("********************************************************");
   DrabeTor.Info("* Entering from = " + Locator.Survey.EnteringFrom.ToString());
   DrabeTor.Info("********************************************************");
   switch (Locator.Survey.EnteringFrom)
   {
    // The location dialog paused the timer before it opened, so the page is reloaded and the pause
    // is lifted.
    case Screen.LocationDialog:
     webview.Reload();
     WebServer.PauseTimer.Continue();
     break;
    // Returning from the recording screen attaches whatever file path it left behind to the
    // current media field.
    case Screen.Microphone:
     AttachFile(Locator.Microphone.FilePath);
     WebServer.PauseTimer.Continue();
     break;
    // A newly chosen survey, or one that has just been given a site id, is (re)loaded; an autosave
    // that is being resumed without a remembered login or biometrics first sends the user to the
    // login screen.
    case Screen.SelectSurvey:
    case Screen.SiteId:
     DrabeTor.Info("About to BeginSurvey(true)");
     BeginSurvey(true);
     if (Locator.Survey.LoadingAutoSave && !Settings.Instance.RememberMe && !Settings.Instance.EnableBiometrics)
     {
      GoToScreen(Screen.LoginAppear);
     }
     break;
    // The clock restarts so that time spent on the login screen does not count toward the
    // inactivity timeout.
    case Screen.LoginAppear:
     ResetStartTime();
     WebServer.PauseTimer.Continue();
     break;
   }
   // Set to Self so that a later appearance with no new origin matches no case and leaves the
   // survey as it is.
   Locator.Survey.EnteringFrom = Screen.Self;  
   MessageBox.CurrentPage = this;
  }
  
  /// <summary>Callback when BACK has been clicked.</summary>
  public void Back_Click ()
  {
   // Paused first so that no timeout can fire while the choice is on screen.
   WebServer.PauseTimer.Pause ();
   // An untouched first page has nothing to lose, so the page closes straight away; otherwise the
   // user must confirm, and "No" runs RestartTimer, which resets the clock and resumes.
   if (Locator.Survey.OnPageOne && ! Touched)
   {
    Back();
   }
   else
   {
    MessageBox.ShowMessageWithYesNo(Localisation.Resources.SurveyDiscardCase, Back,  RestartTimer);
   }
  }
  /// <summary>
  /// Shared exit path: discards any audio, shows or hides the partials screen depending on whether
  /// partials exist for this survey folder, then unsubscribes and finishes the survey before the
  /// page is popped.
  /// </summary>
  protected void Back()
  {
   if (Locator.Survey.HasAudioFile)
   {
    Locator.Microphone.CleanUp();
    Locator.Microphone.FilePath = string.Empty;
   }
   if (Locator.Partials.HasPartials(Locator.Survey.Surveyfoldername))
   {
    AddManagePartialsScreen();
   } else
   {
    RemoveManagePartialsScreen();
   }
   CloseDown();
   RemoveFullScreen();
   PopScreen();
  }
  private long StartTime 
  {
   // Ticks of the moment the clock was last reset; tick subtracts this from DateTime.Now.Ticks.
   get { return webview.StartTime.Ticks; }
  }
  /// <summary>
  /// Builds and pushes the timeout popup on the dispatcher. Each button gets two handlers, run in
  /// the order they were added: the first pops the popup and the second runs TimeoutOk or
  /// TimeoutCancel. Because the first is an async lambda, it returns at its await, so the second
  /// handler starts before the pop has finished.
  /// </summary>
  private void ShowTimeoutMessage()
  {
   AppData.KeyboardHelper.HideKeyboard ();
   SolvaTix.DispatchAdapter.Invoke(async () =>
   {
    try
    {
          
     TimeoutMessageDialog timeoutContent = new TimeoutMessageDialog();
     DrabeTor.Info("Created timeoutContent");
     var timeoutDialog = new PopupDialogBase(timeoutContent.Content);
     DrabeTor.Info("Created timeoutDialog");

     timeoutContent.OKClickEvent += async (sender, args) =>
     {
      await PopupNavigation.Instance.PopAsync(true);
     };
     DrabeTor.Info("assigned OK button basic functionality.");
     timeoutContent.OKClickEvent += (sender, args) =>
     {
      TimeoutOk();
     };
     DrabeTor.Info("assigned OK button function");
     timeoutContent.CancelClickEvent += async (sender, args) =>
     {
      await PopupNavigation.Instance.PopAsync(true);
     };
     DrabeTor.Info("assigned cancel button basic functionality.");
     timeoutContent.CancelClickEvent += (sender, args) =>
     {
      TimeoutCancel();
     };
     DrabeTor.Info("assigned cancel button function");
     await PopupNavigation.Instance.PushAsync(timeoutDialog, true);
     DrabeTor.Info("pushed dialog");
    }
    catch (Exception ex)
    {
     DrabeTor.Error("Exception calling Timeout dialog", ex);
    }
   });
  }
  /// <summary>
  /// Restarting the clock is what makes the inactivity timeout count from now.
  /// </summary>
  public void ResetStartTime ()
  {
   webview.ResetStartTime ();
  }
  /// <summary>
  /// Whether the user has interacted with the page, as tracked by the webview; together with
  /// OnPageOne it decides whether Back asks for confirmation and whether the timeout may fire.
  /// </summary>
  private bool Touched
  {
   get { return webview.Touched; }
   set { webview.Touched = value; }
  }
  private bool NoTick
  {
   // True while the timeout popup or an auto-submit is under way, which makes tick do nothing.
   get
   {
    return InTimeout == TimeoutPhase.ShowingTimeout;
   }
  }
  public enum TimeoutPhase {WaitingforTimeout,  ShowingTimeout};
  /// <summary>
  /// Static, so the timeout phase is shared across instances; BeginSurvey and TimeoutCancel return
  /// it to WaitingforTimeout.
  /// </summary>
  public static TimeoutPhase InTimeout {get; set;}
  public void RunJavascript(string javascript)
  {
   RunJavascript(javascript, false);
  }
  /// <summary>
  /// Runs on the dispatcher, so the returned value is always an empty string. Wrapping the script
  /// in a function lets it use a top-level return, as AutoSubmit does, and keeps its variables out
  /// of the page's global scope.
  /// </summary>
  public string RunJavascript(string js, bool bSetTouched)
  {
   SolvaTix.DispatchAdapter.Invoke
   (() =>
    {
     webview.RunJavascript("(function() { " + js + "})()");
    }
   );
   return String.Empty;
  }
  /// <summary>
  /// Clears the timeout phase, the touched flag, the pause count and the clock before the load, so
  /// each survey starts with a fresh timeout window. The flag only changes the log line.
  /// </summary>
  protected void BeginSurvey(bool bRestartingSurvey)
  {
   InTimeout = TimeoutPhase.WaitingforTimeout;
   Touched = false;
   Locator.Survey.TimerPauseCount = 0;
   ResetStartTime ();
   Locator.Survey.TryStartTimer();
   if (bRestartingSurvey)
   {
    DrabeTor.Info("CONTINUE SURVEY");
   }
   else
   {
    DrabeTor.Info("START SURVEY");
   }
   try
   {
    // Cleared before the start call so that, if the call sets it, this survey can be detected as
    // needing a site id and no HTML is loaded.
    Locator.Survey.RequiresSiteId = false;
    string html = string.Empty;
    // Saved interview data means a resumed survey, so the survey continues from it; otherwise a
    // new one starts.
    if (!string.IsNullOrWhiteSpace(Locator.Survey.InterviewData))
    {
     html = Locator.Survey.ContinueSurvey(string.Empty);
    }
    else
    {
     html = Locator.Survey.StartSurvey ();
    }
    if (!Locator.Survey.RequiresSiteId)
    {
     // Turns the survey folder path into a URI string, so relative resources in the HTML resolve
     // against that folder.
     var baseUri = new Uri (Locator.Survey.Surveyfoldername).ToString ();
     SolvaTix.DispatchAdapter.Invoke(() =>
                                      {
                                       webview.LoadHtml (html, baseUri);
                                      });
    }
   }
   catch (Exception e)
   {
    // ErrorSurvey shows the error, and its OK button leads to Back, which leaves the survey.
    DrabeTor.Error("Exception whilst starting Survey", e);
    ErrorSurvey(this, EventArgs.Empty);
   }            
  }
  
  /// <summary>Callback when survey has been reset.</summary>
  public void ResetSurvey (object sender, EventArgs e)
  {
   WebServer.PauseTimer.Pause ();
   DrabeTor.Info ("msgBox reset");
   MessageBox.ShowMessageWithCancel (Localisation.Resources.SurveyAbandonMessage, ResetOkSurvey, WebServer.PauseTimer.Continue);
  }
  /// <summary>
  /// Offers the sources allowed for the current upload type. The labels are built by
  /// SourceSelection.Label and mapped back by SourceTypeEnum, so both must agree. Cancel restarts
  /// the timer without attaching anything.
  /// </summary>
  public async System.Threading.Tasks.Task ShowImageSelectionDialog()
  {
   List<string> options = new List<string>();
                
   var sourceOptions = SourceSelection.SourceOptions(Locator.Survey.MediaData.TypeOfUpload);
   foreach (SourceType item in sourceOptions)
   {
    options.Add(SourceSelection.Label(item));
   }
   var configurations = options.ToArray();
                
   string choice = await DisplayActionSheet("Select "+Locator.Survey.MediaData.TypeOfUpload.ToString() +" Source",  Localisation.Resources.ButtonTextCancel, null, configurations);

   if (choice == Localisation.Resources.ButtonTextCancel)
   {
    StartTimer();
   }
   else
   {
    var source = SourceSelection.SourceTypeEnum(choice);
    await GetUploadFile(source);
   }
  }
  /// <summary>
  /// Camera and library paths show a wait message while the picker is open. A returned file with a
  /// path goes to AttachFile, which clears MediaData and restarts the timer; no file does the same
  /// without attaching anything.
  /// </summary>
  public async System.Threading.Tasks.Task GetUploadFile(SourceType source)
  {
   switch (source)
   {
    case SourceType.Camera:
     try
     {
      PleaseWaitMessage.IsVisible = true;
      // A GUID name gives each photo a distinct file, so earlier captures are not overwritten.
      var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                                                         {
                                                          Directory = "TalveFen",
                                                          Name = Guid.NewGuid().ToString(), 
                                                          DefaultCamera = CameraDevice.Rear
                                                         });
      if (file != null && !string.IsNullOrWhiteSpace(file.Path))
      {
       AttachFile(file.Path);
      }
      else
      {
       Locator.Survey.MediaData = null;
       StartTimer();
      }
      PleaseWaitMessage.IsVisible = false;
     } catch (Exception ex)
     {
      DrabeTor.Error("Exception taking photo", ex);
      PleaseWaitMessage.IsVisible = false;
     }
     break;
    case SourceType.ImageLibrary:
     try
     {                
      PleaseWaitMessage.IsVisible = true;
      var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions());
      if (file != null && !string.IsNullOrWhiteSpace(file.Path))
      {
       AttachFile(file.Path);
      }
      else
      {
       Locator.Survey.MediaData = null;
       StartTimer();
      }
      PleaseWaitMessage.IsVisible = false;
     }
     catch (Exception e)
     {
      DrabeTor.Error("Exception selecting photo", e);
      PleaseWaitMessage.IsVisible = false;
     }
     break;
    // An existing recording for this field is passed on only if its file is still on disk, so the
    // recording screen opens with it; otherwise it opens empty.
    case SourceType.Microphone:
     string audioFile = String.Empty;
     if (Locator.Survey.Attachments.ContainsKey(Locator.Survey.MediaData.FieldId))
     {
      audioFile = Locator.Survey.Attachments[Locator.Survey.MediaData.FieldId];
      if (!File.Exists(audioFile))
      {
       audioFile = String.Empty;
      }
     }
     await GoToMediaScreen(audioFile, Locator.Survey.MediaData.TypeOfUpload);
     break;
   }
  }

  /// <summary>
  /// Stops the timer while media is chosen. Audio and voice fields go straight to the recorder when
  /// a microphone is usable. Any other type uses the action sheet when a camera can take photos,
  /// and otherwise goes straight to the image library.
  /// </summary>
  public async System.Threading.Tasks.Task HandleFileUploadClickAsync(ISurveyUI HTMLDisplay, string selection)
  {
   try
   {
    StopTimer();
    switch (Locator.Survey.MediaData.TypeOfUpload)
    {
     case UploadType.Audio:
     case UploadType.Voice:
      {
       if (!IsMicrophoneAvailable)
       {
        MessageBox.ShowMessage(Localisation.Resources.MicrophoneNotAvailable);
        return;
       }
       await GetUploadFile(SourceType.Microphone);
       return;
      }
    }
    await CrossMedia.Current.Initialize();
    if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
    {
     await ShowImageSelectionDialog();
    }
    else
    {
     await GetUploadFile(SourceType.ImageLibrary);
    }
   }
   catch (Exception e)
   {
    DrabeTor.Error("Exception caught in SelectPicture", e);
   }
  }
  /// <summary>
  /// A blank or missing path is treated as removal of the field's current attachment. Whatever
  /// happens, MediaData is cleared and the timer restarted at the end, including after a caught
  /// exception.
  /// </summary>
  private void AttachFile(string path)
  {
   if (string.IsNullOrWhiteSpace(path) || ! File.Exists(path))
   {
    if (Locator.Survey.Attachments.ContainsKey(Locator.Survey.MediaData.FieldId))
    {
     //delete
     DeleteCurrentFile();
    }
   }
   else
   {
    try
    {
     switch (Locator.Survey.MediaData.TypeOfUpload)
     {
      // Default sits with photo, video and signature, so every type other than audio and voice is
      // resized and copied into the attachments folder under its original file name; the height
      // change is passed on with the attachment.
      case UploadType.Photo:
      case UploadType.Video:
      case UploadType.Signature: //for signature field, resize the png to upload size
      default:
       string newFile = Path.Combine(Locator.Survey.AttachmentsSavePath(), Path.GetFileName(path));
       int heightChange;
       FileSelection.ImageResizeAndCopy(path, newFile, Locator.Survey.MediaData.ImageSize, out heightChange);
       FileSelection.AttachFileToSurvey(newFile, heightChange);
       break;
      case UploadType.Audio:
      case UploadType.Voice:
       // Audio is attached where it is, and only when the field does not already point at this
       // same path.
       if (! Locator.Survey.Attachments.ContainsKey(Locator.Survey.MediaData.FieldId) ||
        Locator.Survey.Attachments[Locator.Survey.MediaData.FieldId] != path)
       {
        FileSelection.AttachFileToSurvey(path, 0);
       }
       else
       {
        DrabeTor.Warn("Unexpected behaviour: Called GetAudioPath but file does not exist.");
       }
       break;
     } 
    }
    catch (Exception e)
    {
     DrabeTor.Error("Could not move file", e);
    }
   }
   Locator.Survey.MediaData = null;
   StartTimer();
  }
  public bool IsMicrophoneAvailable
  {
   // Only Android and iOS can record; on any other platform this is false whatever the microphone
   // reports.
   get { return (Device.RuntimePlatform == "Android" || Device.RuntimePlatform == "iOS") && Locator.Microphone.MicrophoneIsAvailable; }
  }

  /// <summary>
  /// FilePath is set before the push so the recording screen opens with the existing file. The
  /// screen is pushed only when permissions are granted; otherwise IsAudioPermissionGranted has
  /// already shown a message.
  /// </summary>
  public async System.Threading.Tasks.Task GoToMediaScreen(string file, UploadType type)
  {
   Locator.Microphone.FilePath = string.IsNullOrEmpty(file) ? string.Empty : file;
   try
   {
    if (await IsAudioPermissionGranted())
    {
     await Navigation.PushAsync(new Microphone());
    }
   }
   catch (Exception e)
   {
    DrabeTor.Error("Exception whilst opening Microphone dialog", e);
   }
  }
  /// <summary>
  /// Sets up the whole-survey recording bar once, guarded by RecordingBarVisible, which CloseDown
  /// clears. A resumed autosave or partial reloads its earlier recording from the RecordingVar
  /// attachment. With AutoRecord the button is hidden and recording resumes or starts on its own.
  /// </summary>
  private void SetupRecorderEvent(object sender, SetupRecorderEventArgs args)
  {
   try
   {
    if (!Locator.Survey.RecordingBarVisible)
    {
     Locator.Microphone.SetupAudioService();
     Locator.Microphone.SetUIWaitingToRecord();
     ShowRecordingBar();
     SetUpEventHandlers();
     if (Locator.Survey.LoadingAutoSave || Locator.Survey.HasPartial)
     {
      if (Locator.Survey.Attachments != null && Locator.Survey.Attachments.Keys.Contains(Locator.Survey.RecordingVar))
      {
       try
       {
        Locator.Survey.HasAudioFile = Locator.Microphone.LoadPartialSurveyRecording(Locator.Survey.Attachments[Locator.Survey.RecordingVar]);
       }
       catch (Exception ex)
       {
        DrabeTor.Error("Exception saving whole survey recording", ex);
       }
      }
     }
     if (args.AutoRecord)
     {
      grdRecordBarButton.IsVisible = false;
      // Recording is held back only when the first page is showing in kiosk mode; in every other
      // case it proceeds.
      if (!Locator.Survey.OnPageOne  || (!SolvaTix.Utils.Locator.Settings.KioskMode))
      {
       if ((Locator.Survey.LoadingAutoSave || Locator.Survey.HasPartial) && Locator.Survey.HasAudioFile)
       {
        Locator.Microphone.ResumePartialRecording();
       }
       else if (!Locator.Microphone.IsRecordingAudio)
       {
        StartRecordingWithPermissionsCheck (null, null);
       }
      }
     }
    }
   }
   catch (Exception e)
   {
    DrabeTor.Error("Exception setting up recorder", e);
   }
  }
  /// <summary>
  /// Stores the saved recording under RecordingVar, creating the dictionary if needed and
  /// overwriting an earlier path, so each survey has at most one whole-survey recording.
  /// </summary>
  private void StopRecordingEvent(object sender, EventArgs args)
  {
   if (Locator.Microphone.IsRecordingAudio || !string.IsNullOrEmpty(Locator.Microphone.FilePath))
   {
    Locator.Microphone.StopRecordingAndSave ();
    if (Locator.Survey.Attachments == null)
    {
     Locator.Survey.Attachments = new AttachmentsDict<string, string>();
    }
    if (!Locator.Survey.Attachments.Keys.Contains(Locator.Survey.RecordingVar))
    {
     try
     {
      Locator.Survey.Attachments.Add(Locator.Survey.RecordingVar, Locator.Microphone.FilePath);
     }
     catch (Exception e)
     {
      DrabeTor.Error("Exception saving whole survey recording", e);
     }
    }
    else
    {
     Locator.Survey.Attachments[Locator.Survey.RecordingVar] = Locator.Microphone.FilePath;
    }
   }
  }
  /// <summary>
  /// Android recording cannot pause, so there the button later becomes a stop button, which needs a
  /// confirmation.
  /// </summary>
  private void ShowRecordingBar()
  {
   recordingBar.IsVisible = true;
   grdRecordBarButton.IsVisible = true;
   recordButtonImage.Source = "record_active.png";
   Locator.Microphone.FileNameLabel = "Press button to record";
   if (Device.RuntimePlatform == "Android")
   {
    Locator.Microphone.CanPauseDuringRecord = false;
   }
   else
   {
    Locator.Microphone.CanPauseDuringRecord = true;
   }
   Locator.Survey.RecordingBarVisible = true;
  }
  /// <summary>
  /// Each handler is removed before it is added, so repeated setup leaves one subscription rather
  /// than several.
  /// </summary>
  private void SetUpEventHandlers()
  {
   Locator.Microphone.SetErrorColour -= SetErrorColour;
   Locator.Microphone.SetErrorColour += SetErrorColour;

   Locator.Microphone.SetNormalColour -= SetNormalColour;
   Locator.Microphone.SetNormalColour += SetNormalColour;
   
   Locator.Microphone.RecordingStopped -= SetRecordingStoppedUI;
   Locator.Microphone.RecordingStopped += SetRecordingStoppedUI;
  }
  /// <summary>
  /// Not recording starts recording after a permission check; a paused recording resumes; an active
  /// one pauses where supported and otherwise stops after confirmation. The paused branch is only
  /// reached while IsRecordingAudio is also true.
  /// </summary>
  protected void DoRecordClick(object sender, EventArgs e)
  {
   if (!Locator.Microphone.IsRecordingAudio)
   {
    SolvaTix.DispatchAdapter.Invoke(() => StartRecordingWithPermissionsCheck(sender,e));
   }
   else
   {
    if (Locator.Microphone.IsPausedRecording)
    {
     Locator.Microphone.ResumeRecording();
     PauseOrStopRecordingUI();
    }
    else if (Locator.Microphone.IsRecordingAudio)
    {
     if (Locator.Microphone.CanPauseDuringRecord)
     {
      Locator.Microphone.DoPauseClick();
      recordButtonImage.Source = "record_active.png";
     }
     else
     {
      MessageBox.ShowMessageWithYesNo(Localisation.Resources.SurveyRecordingAndroidStopConfirm,
       () =>
       {
        Locator.Microphone.DoStopClick();
        RecordingStoppedUI();
       });
     }
    }
   }
  }
  /// <summary>
  /// Runs the permission check without blocking: the continuation reads Result only after the task
  /// has completed. It also serves as the StartRecording event handler.
  /// </summary>
  protected void StartRecordingWithPermissionsCheck(object sender, EventArgs e)
  {
   var checkPermissions = IsAudioPermissionGranted();
   checkPermissions.GetAwaiter().OnCompleted(() =>
    {
     if (checkPermissions.Result)
     {
      StartRecording();
     }
    });
  }
  protected void StartRecording()
  {
   if (!Locator.Microphone.IsRecordingAudio)
   {
    recordingBar.IsVisible = Locator.Survey.RecordingBarVisible;
    Locator.Microphone.DoRecordClick();
    PauseOrStopRecordingUI();
   }
   // Set even when recording was already running, so Back and the resume logic know a recording
   // exists.
   Locator.Survey.HasAudioFile = true;
  }

  /// <summary>
  /// Storage is checked first and the microphone only if storage is granted; the single flag ends
  /// up true only when both pass. The message wording depends on the platform.
  /// </summary>
  public async System.Threading.Tasks.Task<bool> IsAudioPermissionGranted()
  {
   await CrossMedia.Current.Initialize();
   bool hasStoragePermision = await Permissions.HasFilePermission();
   if (hasStoragePermision)
   {
    hasStoragePermision = await Permissions.HasMicrophonePermission();
   }
   if (!hasStoragePermision)
   {
    string message = String.Empty;
    if (AppData.Platform == SymeMex.Platform.DeviceType.iOS)
    {
     message = AppData.Branding.ApplicationTitle + " needs permission to record audio. Please enable this in device settings.";
    }
    else
    {
     message = AppData.Branding.ApplicationTitle + " needs both Microphone and Storage permissions to record audio.  Please enable these in device settings.";
    }
    MessageBox.ShowMessage(message);
   }
   return hasStoragePermision;
  }
  protected void SetNormalColour(object sender, EventArgs e)
  {
   // Normal and error colours are applied when Microphone raises its SetNormalColour and
   // SetErrorColour events.
   recordingBar.BackgroundColor = Xamarin.Forms.Color.FromHex("#32cd32");
  }
  protected void SetErrorColour(object sender, EventArgs e)
  {
   recordingBar.BackgroundColor = Xamarin.Forms.Color.Red;
  }

  protected void SetRecordingStoppedUI(object sender, EventArgs e)
  {
   RecordingStoppedUI();
  }

  void RecordingStoppedUI()
  {
   grdRecordBarButton.IsVisible = false;
   Locator.Microphone.RecordOpacity = 1.0;
  }

  /// <summary>
  /// With AutoRecord the user has no control, so the button stays hidden; otherwise the icon shows
  /// the next action, pause where pausing is supported and stop elsewhere.
  /// </summary>
  void PauseOrStopRecordingUI()
  {
   Locator.Microphone.RecordOpacity = 1.0;
   if (Locator.Survey.AutoRecord) 
   {
    grdRecordBarButton.IsVisible = false;
   }
   else
   {
    grdRecordBarButton.IsVisible = true;
    grdRecordBarButton.IsEnabled = true;
    if (Locator.Microphone.CanPauseDuringRecord)
    {
     recordButtonImage.Source = "pause_active.png";
    }
    else
    {
     recordButtonImage.Source = "stop_active.png";
    }
   }
  }
  /// <summary>
  /// Discards the current recording and shows the bar again, ready for the next survey, but only
  /// for surveys that can record audio.
  /// </summary>
  public void StopAndResetAudio()
  {
   if (Locator.Survey.CanRecordAudio)
   {
    if (Locator.Microphone.IsRecordingAudio || Locator.Microphone.IsPausedRecording || Locator.Microphone.FilePath != null)
    {
     Locator.Microphone.CleanUp();
     Locator.Microphone.FilePath = string.Empty;
    }
    ShowRecordingBar();
   }
  }

  /// <summary>
  /// Pauses the timer while the in-page dialog is open. A survey already saved as a partial keeps
  /// its name, locked, so saving updates it; otherwise a new suggested name is offered for editing.
  /// </summary>
  public void ShowSavePartialSurveyDialogAsync(object sender, EventArgs e)
  {
   WebServer.PauseTimer.Pause();
   SavePartialDialogFormat();
   if (! string.IsNullOrWhiteSpace(Locator.Survey.PartialSaveName))
   {
    lblInstruction.Text = "Update the existing partial:";
    txtPartialName.Text = Locator.Survey.PartialSaveName;
    txtPartialName.IsEnabled = false;
   }
   else
   {
    lblInstruction.Text = "Enter a name for the partial:";
    txtPartialName.Text = Locator.Partials.CreateNewPartialName(Locator.Survey.Surveyfoldername);
    txtPartialName.IsEnabled = true;
   }
   SavePartialDialog.IsVisible=true;
  }
  /// <summary>
  /// Applies platform-specific styling over a semi-transparent black overlay; platforms other than
  /// Android and iOS get only the overlay colour.
  /// </summary>
  void SavePartialDialogFormat()
  {
   SavePartialDialog.BackgroundColor = new Xamarin.Forms.Color(00,00,00, 0.4);
   if (Device.RuntimePlatform == "Android")
   {
    AppleDivider1.IsVisible =false;
    AppleDivider2.IsVisible =false;
    this.layout.CornerRadius = 3;
    layout.WidthRequest=510;
    layout.MinimumHeightRequest = 75;
    layout.Padding = new Thickness(18);
    layout.Opacity = 0.9;
    layout.HasShadow = true;
    DialogFrame.BackgroundColor = Xamarin.Forms.Color.Transparent;
    DialogFrame.HorizontalOptions =  Xamarin.Forms.LayoutOptions.FillAndExpand;
    DialogFrame.VerticalOptions =  Xamarin.Forms.LayoutOptions.FillAndExpand;
    pnlSaveName.HeightRequest = 80;
    lblInstruction.FontSize=16;
    lblInstruction.TextColor = Xamarin.Forms.Color.Black;
    lblInstruction.VerticalTextAlignment=TextAlignment.Start;
    lblInstruction.HorizontalTextAlignment=TextAlignment.Start;
    lblError.FontSize=12;
    lblError.TextColor = Xamarin.Forms.Color.Red;
    lblError.VerticalTextAlignment=TextAlignment.Start;
    lblError.HorizontalTextAlignment=TextAlignment.Start;
    buttonbar.VerticalOptions = Xamarin.Forms.LayoutOptions.End;
    btnOK.HeightRequest=25;
    btnOK.WidthRequest=40;
    btnOK.BackgroundColor = Xamarin.Forms.Color.Transparent;
    btnOK.TextColor = Xamarin.Forms.Color.Teal;
    btnOK.VerticalOptions = Xamarin.Forms.LayoutOptions.End;
    btnOK.HorizontalOptions = Xamarin.Forms.LayoutOptions.End;
    btnCancel.HeightRequest=25;
    btnCancel.WidthRequest=50;
    btnCancel.BackgroundColor = Xamarin.Forms.Color.Transparent;
    btnCancel.TextColor = Xamarin.Forms.Color.Teal;
    btnCancel.VerticalOptions = Xamarin.Forms.LayoutOptions.End;
    btnCancel.HorizontalOptions = Xamarin.Forms.LayoutOptions.EndAndExpand;
   }
   else if (Device.RuntimePlatform == "iOS")
   {
    this.layout.CornerRadius = 15;
    layout.HeightRequest=150;
    layout.Opacity=1;
    layout.HasShadow = false;
    layout.Padding = new  Thickness(0);
                  
    DialogFrame.BackgroundColor = Xamarin.Forms.Color.Transparent;
    DialogFrame.Spacing=0;
    DialogFrame.Padding = new  Thickness(0);
    DialogFrame.Margin = new  Thickness(0);
    
    pnlSaveName.Spacing=10;
    pnlSaveName.HeightRequest = 105;
    lblInstruction.Margin = new Thickness(0, 10, 0, 0);
    lblInstruction.FontSize=18;
    lblInstruction.HorizontalTextAlignment=TextAlignment.Center;
    lblInstruction.VerticalTextAlignment=TextAlignment.Center;
    
    txtPartialName.Margin = new Thickness(20,0,20,0);
    txtPartialName.WidthRequest = 230;
    
    lblError.FontSize=13;
    lblError.TextColor = Xamarin.Forms.Color.Red;
    lblError.HorizontalTextAlignment=TextAlignment.Center;
    lblError.VerticalTextAlignment=TextAlignment.Center;
    buttonbar.VerticalOptions = Xamarin.Forms.LayoutOptions.End;
    buttonbar.HeightRequest = 44;
    buttonbar.Spacing=0;
    btnCancel.BackgroundColor = Xamarin.Forms.Color.Transparent;
    btnCancel.HorizontalOptions  =  Xamarin.Forms.LayoutOptions.Start;
    btnCancel.WidthRequest=135;
    btnCancel.FontSize=16;
    btnOK.BackgroundColor = Xamarin.Forms.Color.Transparent;
    btnOK.HorizontalOptions = Xamarin.Forms.LayoutOptions.End;
    btnOK.WidthRequest =135;
    btnOK.FontSize=16;
   }
  }
  /// <summary>
  /// A blank name, or a name that differs from the current partial and already exists for this
  /// survey, is rejected with a message. Reusing the current name is allowed because that is the
  /// update case.
  /// </summary>
  void OnSaveClick(object sender, EventArgs e)
  {
   if (string.IsNullOrWhiteSpace(txtPartialName.Text))
   {
    lblError.Text = "Please set a save name";
    txtPartialName.Focus();
   }
   else if (txtPartialName.Text !=Locator.Survey.PartialSaveName && Locator.Partials.PartialExists(Path.GetFileName(Locator.Survey.Surveyfoldername),txtPartialName.Text))
   {
    lblError.Text = "A partial with this name already exists.";
    txtPartialName.Focus();
   }
   else
   {
    Locator.Survey.PartialSaveName = txtPartialName.Text;
    SavePartialAndClose();
    SavePartialDialog.IsVisible=false;
   }
  }
  /// <summary>
  /// Cancelling resumes the timer that ShowSavePartialSurveyDialogAsync paused.
  /// </summary>
  void OnCloseClick(object sender, EventArgs e)
  {
   WebServer.PauseTimer.Continue();
   SavePartialDialog.IsVisible=false;
  }
		
		#region SetupCallbacks

  public void StartSurveyTimer(object sender, EventArgs e)
  {
   DrabeTor.Info("Entering Base StartSurveyTimer");
   StartTimer();
  }
  protected void RunJavascriptEvent(object sender, RunJavascriptEventArgs e)
  {
   RunJavascript(e.Script, e.Touched);
  }

  protected void HandleClickEvent(object sender, HandleClickEventArgs e)
  {
   HandleClick(e.SelectionId);
  }
		
		#endregion

  /// <summary>
  /// Dispatches page clicks by ordinal prefix match; a selection that matches no known prefix is
  /// ignored.
  /// </summary>
  public void HandleClick(string selection)
  {
   if (selection.StartsWith (MediaClickOptions.Upload.GetStringValue(), StringComparison.Ordinal))
   {
    HandleFileUploadClick(selection);
   }
   else if (selection.StartsWith (MediaClickOptions.Remove.GetStringValue(), StringComparison.Ordinal))
   {
    HandleMediaFileDeletion(selection);
   }
   else if (selection.StartsWith (MediaClickOptions.SignatureSave.GetStringValue(), StringComparison.Ordinal))
   {
    HandleSignatureSave(selection);
   }
  }

  /// <summary>
  /// The selection is split on underscores: part 1 is the image data, and part 2 with "_1" appended
  /// is the attachment key, so "x_data_q7" gives key "q7_1". An existing file for that key is
  /// reused; otherwise a new GUID-named png is created. Empty data means the signature was cleared,
  /// so the file and key are removed.
  /// </summary>
  private void HandleSignatureSave(string selection)
  {
   string[] parts = selection.Split ('_');
   string base64 = parts[1];
   string questionId = parts [2] + "_1";
   string newFile;
   if ( Locator.Survey.Attachments.ContainsKey (questionId))
   {
    newFile = Locator.Survey.Attachments [questionId];
   }
   else
   {
    newFile = Path.Combine ( Locator.Survey.AttachmentsSavePath(), "Signature" + Guid.NewGuid ().ToString () + ".png");
   }
   if (base64 == string.Empty)
   {
    if (File.Exists (newFile)) File.Delete (newFile);
    if (Locator.Survey.Attachments.ContainsKey (questionId))
    {
     Locator.Survey.Attachments.Remove (questionId);
    }
   }
   else
   {
    // The first 22 characters are removed before Base64 decoding, and the file is overwritten in
    // place.
    byte[] bytes = Convert.FromBase64String (base64.Remove (0, 22));
    File.WriteAllBytes (newFile, bytes);
    if (! Locator.Survey.Attachments.ContainsKey (questionId))
    {
     Locator.Survey.Attachments.Add (questionId, newFile);
    }
   }
  }

  /// <summary>
  /// The selection is parsed before the asynchronous upload flow runs on the dispatcher.
  /// RestartTimer follows once that flow completes, including when it returns early.
  /// </summary>
  public void HandleFileUploadClick(string selection)
  {
   WebServer.PauseTimer.Pause ();
   Console.WriteLine ("SurveyUI.HandleFileUploadClick. selection = " + selection);
   FileSelection.ParseUploadClass (selection);
   SolvaTix.DispatchAdapter.Invoke(async () =>
    {
     await HandleFileUploadClickAsync(this, selection);
     RestartTimer ();
    });
  }

  /// <summary>
  /// Confirmation is asked on the dispatcher, and only "Yes" deletes the file and clears the field.
  /// </summary>
  public void HandleMediaFileDeletion(string selection)
  {
   Console.WriteLine ("SurveyUI.HandleMediaFileDeletion. selection = " + selection);
   FileSelection.ParseUploadClass (selection);
   SolvaTix.DispatchAdapter.Invoke(() =>
    {
     MessageBox.ShowMessageWithYesNo(Localisation.Resources.MediaDeleteFile, DeleteCurrentFile);
    });
  }

  /// <summary>
  /// Pauses the timer around the demo-mode notice.
  /// </summary>
  public void MessageDemoSurvey()
  {
   WebServer.PauseTimer.Pause();
   MessageBox.ShowErrorMessage(Localisation.Resources.SurveyDemoModeMessage);
   WebServer.PauseTimer.Continue();
  }

  /// <summary>
  /// In demo mode a submit shows the notice, then either closes the page or restarts the survey,
  /// depending on CloseAfter.
  /// </summary>
  protected void DemoSurveySubmit(object sender, EventArgs e)
  {
   MessageDemoSurvey();
   if (Locator.Survey.CloseAfter)
   {
    ErrorOkSurvey();
   }
   else
   {
    ResetOkSurvey();
   }
  }

  protected void MessageDemoSurvey(object sender, EventArgs e)
  {
   MessageDemoSurvey();
  }

  /// <summary>
  /// Deletes the autosave first. No message is shown when the message type is none, when a custom
  /// message is empty, or when the survey was auto-submitted; otherwise the timer pauses until OK.
  /// CloseAfter decides between closing and starting a new survey.
  /// </summary>
  public void SuccessSurvey(object sender, EventArgs e)
  {
   SurveySaveFile.Delete ();
   if (Settings.Instance.SubmitMessageType == SubmitMessage.eNone ||
    (Settings.Instance.SubmitMessageType == SubmitMessage.eCustom && String.IsNullOrEmpty(Settings.Instance.SubmitMessage))  ||
    (Locator.Survey.UseAutoSubmit && Locator.Survey.OnAutoSubmit))
   {
    if (! Locator.Survey.CloseAfter)
    {
     SuccessOkSurvey ();
    } 
    else
    {
     SuccessOkCloseSurvey ();
    }
   }
   else
   {
    WebServer.PauseTimer.Pause();
    string submitMessage = Localisation.Resources.SubmitMessageDefault;
    if (Settings.Instance.SubmitMessageType == SubmitMessage.eCustom)
    {
     submitMessage = Settings.Instance.SubmitMessage;
    }
    if (Locator.Survey.CloseAfter)
    {
     MessageBox.ShowMessage(submitMessage, SuccessOkCloseSurvey);
    } else
    {
     MessageBox.ShowMessage(submitMessage, SuccessOkSurvey);
    }
   }
  }
		
		/// <summary>Callback when survey errors.</summary>
  public void ErrorSurvey(object sender, EventArgs e)
  {
   // Paused so that no timeout fires behind the error message; OK leads to Back.
   WebServer.PauseTimer.Pause ();
   MessageBox.ShowErrorMessage(Localisation.Resources.SurveyErrorMessage, ErrorOkSurvey);
  }
  public void ErrorOkSurvey ()
  {
   Back();
  }
  /// <summary>
  /// Resets the clock before the base timer starts, so elapsed time counts from this call.
  /// </summary>
  public override void StartTimer()
  {
   DrabeTor.Info("Entered StartTimer");
   ResetStartTime();
   base.StartTimer();
  }

  public void StopSurveyTimer(object sender, EventArgs e)
  {
   StopTimer ();
  }
  /// <summary>
  /// The phase is set before the popup is shown, so ticks in the meantime do nothing.
  /// </summary>
  private void RunShowTimeout()
  {
   WebServer.PauseTimer.Pause ();
   InTimeout = TimeoutPhase.ShowingTimeout;
   ShowTimeoutMessage ();
  }
  
  /// <summary>Callback when timeout confirm has been clicked.</summary>
  public void TimeoutOk ()
  {
   WebServer.PauseTimer.Pause ();
   DrabeTor.Info("Started");
   if (Locator.Survey.SubmitPartial && ! Locator.Survey.OnPageOne)
   {
    DrabeTor.Info("Submitting survey " + Locator.Survey.Surveyfilename +  " after timeout.");
    Locator.Survey.SubmitSurvey ();
   }
   AutoSendResponses ();
   DrabeTor.Info("About to BeginSurvey");
   Locator.Survey.InterviewData = string.Empty;
   BeginSurvey (true);
  }
  
  /// <summary>Callback when timeout cancel has been clicked.</summary>
  public void TimeoutCancel ()
  {
   DrabeTor.Info("Timeout Cancel");
   ResetStartTime ();
   InTimeout = TimeoutPhase.WaitingforTimeout;
   WebServer.PauseTimer.Continue();
  }
  /// <summary>
  /// Path.Combine returns its second argument unchanged when that is an absolute path, so this
  /// deletes both stored file names and full paths. The script then clears the input and removes
  /// the thumbnail, remove button and info label; for FieldName "q3" and type Photo the ids are
  /// "q3_thumbnail", the Remove prefix + "_photo_q3", and "q3_info_label".
  /// </summary>
  private void DeleteCurrentFile()
  {
   WebServer.PauseTimer.Pause ();
   if (Locator.Survey.Attachments.ContainsKey (Locator.Survey.MediaData.FieldId))
   {
    var fileName = Locator.Survey.Attachments[Locator.Survey.MediaData.FieldId];
    File.Delete(Path.Combine( Locator.Survey.AttachmentsSavePath(), fileName));
    Locator.Survey.Attachments.Remove (Locator.Survey.MediaData.FieldId);
    // On WPF the microphone file path is left as it is.
    if (AppData.Platform != SymeMex.Platform.DeviceType.WPF)
    {
     Locator.Microphone.FilePath = string.Empty;
    }
   }
   //update UI
   string js = "var ctrl = document.getElementById('"+Locator.Survey.MediaData.FieldId+"'); ";
   js+= "if (ctrl) { ctrl.value = ''; }  ";
   js+= "var oldImg = document.getElementById('"+Locator.Survey.MediaData.FieldName+"_thumbnail'); ";
   js+= "if (oldImg) { oldImg.parentNode.removeChild(oldImg);} ";
   js+= "var removeButton = document.getElementById('"+MediaClickOptions.Remove.GetStringValue()+"_"+Locator.Survey.MediaData.TypeOfUpload.ToString().ToLower()+"_"+ Locator.Survey.MediaData.FieldName+"'); ";
   js+= "if (removeButton) { removeButton.parentNode.removeChild(removeButton);} ";
   js+= "var oLabel = document.getElementById('"+Locator.Survey.MediaData.FieldName+"_info_label'); ";
   js+= "if (oLabel) { oLabel.parentNode.removeChild(oLabel);} ";
   SolvaTix.DispatchAdapter.Invoke(() =>
                                    {
                                     RunJavascript (js);
                                    });
   Locator.Survey.MediaData = null;
   DrabeTor.Info ("Calling StartTimer from DeleteCurrentFile");
   RestartTimer ();
  }
		#region SetupCallbacks

  /// <summary>
  /// Every handler is removed before it is added, so building the page again does not
  /// double-subscribe; the list must stay in step with CloseDown.
  /// </summary>
  private void SetCallbacks()
  {
   Locator.Survey.ShowSiteId -= SiteId;
   Locator.Survey.DemoSurveySubmit -= DemoSurveySubmit;
   Locator.Survey.StartTimer -= StartSurveyTimer;
   Locator.Survey.StopTimer -= StopSurveyTimer;
   Locator.Survey.ErrorSurvey -= ErrorSurvey ;
   Locator.Survey.SuccessSurvey -= SuccessSurvey;
   Locator.Survey.ResetSurvey -= ResetSurvey;
   Locator.Survey.RunJavascript -= RunJavascriptEvent; 
   Locator.Survey.HandleClick -= HandleClickEvent;
   Locator.Survey.ShowSavePartialSurveyDialog -= ShowSavePartialSurveyDialogAsync;
   Locator.Survey.ShowSiteId += SiteId;
   Locator.Survey.DemoSurveySubmit += DemoSurveySubmit;
   Locator.Survey.StartTimer += StartSurveyTimer;
   Locator.Survey.StopTimer += StopSurveyTimer;
   Locator.Survey.ErrorSurvey += ErrorSurvey ;
   Locator.Survey.SuccessSurvey += SuccessSurvey;
   Locator.Survey.ResetSurvey += ResetSurvey;
   Locator.Survey.RunJavascript += RunJavascriptEvent; 
   Locator.Survey.HandleClick += HandleClickEvent;
   Locator.Survey.ShowSavePartialSurveyDialog += ShowSavePartialSurveyDialogAsync;
   Locator.Survey.SetupRecorder -= SetupRecorderEvent;
   Locator.Survey.StartRecording -= StartRecordingWithPermissionsCheck;
   Locator.Survey.StopRecordingAndSave -= StopRecordingEvent;
   Locator.Survey.SetupRecorder += SetupRecorderEvent;
   Locator.Survey.StartRecording += StartRecordingWithPermissionsCheck;
   Locator.Survey.StopRecordingAndSave += StopRecordingEvent;
  }
  /// <summary>
  /// Removes the same handlers SetCallbacks added, so later events no longer reach this page, then
  /// finishes the survey and stops the timer. Back runs it before the page is popped.
  /// </summary>
  private void CloseDown()
  {
   Locator.Survey.ShowSiteId -= SiteId;
   Locator.Survey.DemoSurveySubmit -= DemoSurveySubmit;
   Locator.Survey.StartTimer -= StartSurveyTimer;
   Locator.Survey.StopTimer -= StopSurveyTimer;
   Locator.Survey.ErrorSurvey -= ErrorSurvey ;
   Locator.Survey.SuccessSurvey -= SuccessSurvey;
   Locator.Survey.ResetSurvey -= ResetSurvey;
   Locator.Survey.RunJavascript -= RunJavascriptEvent; 
   Locator.Survey.HandleClick -= HandleClickEvent;
   Locator.Survey.ShowSavePartialSurveyDialog -= ShowSavePartialSurveyDialogAsync;
   Locator.Survey.SetupRecorder -= SetupRecorderEvent;
   Locator.Survey.StopRecordingAndSave -= StopRecordingEvent;
   Locator.Survey.StartRecording -= StartRecordingWithPermissionsCheck;
   Locator.Survey.RecordingBarVisible = false;
   Locator.Survey.Finish();
   Locator.Survey.TimerPauseCount = 0;
   StopTimer();
  }
		
		#endregion

  /// <summary>
  /// On success, OK on the confirmation leaves the survey through Back; on failure the survey stays
  /// open and the timer resumes.
  /// </summary>
  private void SavePartialAndClose()
  {
   if (Locator.Survey.SavePartialsData())
   {
    MessageBox.ShowMessage("The survey has been saved with name "+Locator.Survey.PartialSaveName, Back);
   }
   else
   {
    MessageBox.ShowMessage("There was an error. The survey has not been saved.", WebServer.PauseTimer.Continue);
   }    
  }

  protected void SiteId(object sender, object args)
  {
   // Paused before navigating; when the site id screen returns, OnAppearing reloads the survey
   // through BeginSurvey.
   WebServer.PauseTimer.Pause();
   GoToScreen(Screen.SiteId);
  }

  /// <summary>
  /// Clears the interview data so the next entry starts fresh, then leaves the page;
  /// SuccessOkSurvey does the same but starts a new survey instead.
  /// </summary>
  public void SuccessOkCloseSurvey()
  {
   try
   {
    AutoSendResponses();
    StopAndResetAudio();
    Locator.Survey.InterviewData = string.Empty;
    Back();      
   }
   catch (Exception ex)
   {
    DrabeTor.Error("Exception", ex);
   }
  }
  public void SuccessOkSurvey()
  {
   try
   {
    DrabeTor.Info("Started");
    AutoSendResponses();
    StopAndResetAudio();
    Locator.Survey.InterviewData = string.Empty;
    BeginSurvey(true);
   }
   catch (Exception ex)
   {
    DrabeTor.Error("Exception", ex);
   }
  }
  /// <summary>
  /// Clicks the first element named "submit", then "Submit", then "next", stopping at the first one
  /// found; a page with none of them is left unchanged.
  /// </summary>
  public void AutoSubmit()
  {
   DrabeTor.Info("Started");
   string js = "var elements = document.getElementsByName('submit'); if(elements.length>0) {elements[0].click(); return;} " +
    "    elements = document.getElementsByName('Submit'); if(elements.length>0) {elements[0].click(); return;} " +
    "    elements = document.getElementsByName('next');   if(elements.length>0) {elements[0].click(); return;} ";
   RunJavascript(js);
  }
  /// <summary>
  /// Returns early when neither a running timeout nor auto-submit is configured, and does nothing
  /// while a timeout is showing or the timer is paused. On an auto-submit page the auto-submit
  /// check takes the place of the inactivity check.
  /// </summary>
  protected override void tick(Object source, ElapsedEventArgs e)
  {
   if (Locator.Survey.TimeoutRunningSurvey == 0 && ! Locator.Survey.UseAutoSubmit)
   {
    DrabeTor.Debug("Cannot continue: iTimeoutRunningSurvey = " + Locator.Survey.TimeoutRunningSurvey.ToString() + ", bUseAutoSubmit = " + Locator.Survey.UseAutoSubmit.ToString());
    return;           
   }
   bool valid = true;
   if (NoTick)
   {
    valid = false;
    DrabeTor.Debug("Cannot continue: NoTick.");
   }
   if (WebServer.PauseTimer.GetPaused())
   {
    valid = false;
    DrabeTor.Debug("Cannot continue: timer paused.");
   }
   if (valid)
   {
    // Integer division drops fractions: 119.9 seconds counts as 119, and a limit of 120 fires only
    // once diff reaches 121.
    Int64 diff = (DateTime.Now.Ticks - StartTime) / TimeSpan.TicksPerSecond;
    if (Locator.Survey.UseAutoSubmit && Locator.Survey.OnAutoSubmit)
    {
     DrabeTor.Debug("Attempting autosubmit.");
     if (diff > Locator.Survey.TimeoutAutoSubmitSurvey)
     {
      // Entering ShowingTimeout stops further ticks until BeginSurvey resets the phase, so the
      // submit is clicked once.
      InTimeout = TimeoutPhase.ShowingTimeout;
      AutoSubmit ();
     }
     else
     {
      DrabeTor.Debug("Difference " + diff.ToString() + " not greater than timeout " + Locator.Survey.TimeoutAutoSubmitSurvey.ToString());
     }
    }
    else if (Locator.Survey.TimeoutRunningSurvey != 0)
    {
     DrabeTor.Debug("Attempting timeout.");
     // For example, with a 120 second limit, a start at 10:00:00 and a tick at 10:02:05, diff is
     // 125 and the timeout fires, provided the user has left page one or touched it.
     if (diff > Locator.Survey.TimeoutRunningSurvey && (! Locator.Survey.OnPageOne || Touched) && InTimeout!= TimeoutPhase.ShowingTimeout )
     {
      DrabeTor.Debug("All conditions met, about to runTimeout");
      RunShowTimeout ();
     }
     else
     {
      DrabeTor.Debug("HTMLDisplay:tick: " + diff.ToString() + " not > timeout " + Locator.Survey.TimeoutRunningSurvey.ToString() + ", touched is " + Touched.ToString () + " and on page one is " + Locator.Survey.OnPageOne.ToString ());
     }
    }
   }
  }
  /// <summary>
  /// Unlike StartTimer, this only resets the clock and lifts the pause; it does not call the base
  /// timer start.
  /// </summary>
  public void RestartTimer ()
  {
   ResetStartTime ();
   WebServer.PauseTimer.Continue();
  }
  /// <summary>
  /// Counts finished responses down from SyncNoResponses: with 3, the third call uploads and resets
  /// the count to 3. The upload runs on a background task and is skipped when the battery level is
  /// below Settings.Instance.BatteryPercent; the count resets either way.
  /// </summary>
  void AutoSendResponses()
  {
   if (Settings.Instance.AutoSendResponses)
   {
    nResponseOn--;
    if( nResponseOn <= 0 ) 
    { 
     int batteryUploadLevel = Settings.Instance.BatteryPercent;
     int batteryLevel = GetBatterylevel();
     DrabeTor.Info("BATTERY LEVEL:" + batteryLevel.ToString() + "    " + batteryUploadLevel.ToString());
     if (batteryLevel < batteryUploadLevel)
     {
      DrabeTor.Info("Not syncing as battery too low.");
     }
     else
     {
      System.Threading.Tasks.Task.Run (() =>
                {
                 ResultsUploadService.SendResults (Locator.Sync.TokenSource.Token);
                });
     }
     nResponseOn = Settings.Instance.SyncNoResponses;
    }
   }
  }

  /// <summary>
  /// Deletes every attachment file, treating each stored value as a path, then clears the interview
  /// data and starts a new survey.
  /// </summary>
  public void ResetOkSurvey ()
  {
   DrabeTor.Info("Started");
   foreach (var item in Locator.Survey.Attachments)
   {
    File.Delete(item.Value);
   }
   Locator.Survey.InterviewData = string.Empty;
   BeginSurvey (true);
  }
 }
}
