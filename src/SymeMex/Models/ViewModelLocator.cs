/*
 * Hands out one shared instance per view-model type. Each property calls CreateViewModel, which
 * builds the instance on first request and caches it in a dictionary keyed by type. Later reads
 * return the same object with whatever state it holds, and nothing here ever removes an instance.
 * Constructor side effects, such as StatsViewModel loading its data, therefore happen only on
 * first access.
 */
using System;
using System.Collections.Generic;

namespace SymeMex.Models
{
    public class ViewModelLocator
    {
        /// <summary>
        /// The new() constraint requires a public parameterless constructor. The cast matches
        /// because each entry is stored only under its own type.
        /// </summary>
        private T CreateViewModel<T>() where T : new()
        {
            Type type = typeof(T);
            object viewModel;
            if (!viewModels.TryGetValue(type, out viewModel))
            {
                // Only the first request for a type constructs it; every later request gets this
                // object back.
                viewModel = new T();
                viewModels[type] = viewModel;
            }
            return (T)viewModel;
        }

        public LoginViewModel Login
        {
            get
            {
                return CreateViewModel<LoginViewModel>();
            }
        }

        public SettingsViewModel Settings
        {
            get
            {
                return CreateViewModel<SettingsViewModel>();
            }
        }

        public SelectSurveyViewModel SelectSurveys
        {
            get
            {
                return CreateViewModel<SelectSurveyViewModel>();
            }
        }

        public SyncViewModel Sync
        {
            get
            {
                return CreateViewModel<SyncViewModel>();
            }
        }

        public SetURLViewModel SetURL
        {
            get
            {
                return CreateViewModel<SetURLViewModel>();
            }
        }

        public AboutViewModel About
        {
            get
            {
                return CreateViewModel<AboutViewModel>();
            }
        }

        public StatsViewModel Stats
        {
            get
            {
                return CreateViewModel<StatsViewModel>();
            }
        }

        public SurveyViewModel Survey
        {
            get
            {
                return CreateViewModel<SurveyViewModel>();
            }
        }

        public ManagePartialsViewModel Partials
        {
            get
            {
                return CreateViewModel<ManagePartialsViewModel>();
            }
        }

        public MicrophoneViewModel Microphone
        {
            get
            {
                return CreateViewModel<MicrophoneViewModel>();
            }
        }

        public BiometricsViewModel Biometrics
        {
            get
            {
                return CreateViewModel<BiometricsViewModel>();
            }
        }

        public MenuViewModel Menu
        {
            get
            {
                return CreateViewModel<MenuViewModel>();
            }
        }

        public SupportUploadShared.UploadViewModel UploadViewModel
        {
            get
            {
                return CreateViewModel<SupportUploadShared.UploadViewModel>();
            }
        }

        /// <summary>
        /// Keyed by exact runtime type, so any two properties returning the same type would share
        /// one instance.
        /// </summary>
        readonly Dictionary<Type, object> viewModels = new Dictionary<Type, object>();
    }
}
