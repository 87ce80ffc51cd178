/*
 * Extends the attachment data with values for display and download tracking, all kept out of JSON.
 * Content type and module kind map to Dutch descriptions, SubOmschrijving chains those into one
 * subtitle, and DownloadedFileSize and DownloadInProgress drive a derived DownloadState and
 * percentage. Setters skip unchanged values and raise PropertyChanged for themselves and for the
 * derived properties that read them, so bound views refresh.
 */
using Magister.Api.Enum;
using Magister.Api.Helper;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Magister.Api.Model.Base
{
    public class BaseBijlageExtension : BaseBijlage, INotifyPropertyChanged
    {
        [JsonIgnore]
        public string MagisterContentType
        {
            get
            {
                if (BronSoort == BronSoort.Url)
                {
                    return "magister/url";
                }
                // For any source other than Url the stored ContentType is passed through
                // unchanged, including null.
                return ContentType;
            }
        }

        [JsonIgnore]
        public string ContentTypeOmschrijving
        {
            get
            {
                if (ModuleSoort == ModuleSoort.Map)
                {
                    // Folders describe their item count, singular only for exactly one: 1 gives "1
                    // bijlage", while 0 or 3 give "0 bijlagen" and "3 bijlagen".
                    if (AantalBijlagenInMap == 1)
                    {
                        return $"{AantalBijlagenInMap} bijlage";
                    }

                    return $"{AantalBijlagenInMap} bijlagen";
                }

                // Matching is exact and case-sensitive; any type not listed, including null, falls
                // to the default and yields an empty description.
                switch (ContentType)
                {
                    case "application/msword":
                    case "application/vnd.ms-excel":
                    case "application/vnd.openxmlformats-officedocument.wordprocessingml.document":
                    case "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet":
                    case "application/vnd.openxmlformats-officedocument.spreadsheetml.template":
                    case "application/pdf":
                    case "text/plain":
                        return "document";
                    case "application/x-7z-compressed":
                    case "application/octet-stream":
                    // Meest gebruikt in de scholen, maar is eerst nog uitgesloten. Nu ze weer zijn toegevoegd wordt het toch een bestand, ipv het niet tonen (wat niet goed was)
                    case "application/x-zip-compressed":
                        return "bestand";
                    case "video/mp4":
                    case "video/x-ms-wmv":
                        return "video";
                    case "image/jpeg":
                    case "image/png":
                    case "image/gif":
                        return "afbeelding";
                    case "unknown":
                        return "onbekend";
                    default:
                        return "";
                }
            }
        }

        [JsonIgnore]
        public CancellationTokenSource TokenSource
        {
            // Created lazily on first read, so the getter never returns null; no change
            // notification is raised for that creation.
            get { return _cancellationTokenSource ?? (_cancellationTokenSource = new CancellationTokenSource()); }
            set
            {
                // Assigning the instance already held does nothing and raises no event.
                if (Equals(_cancellationTokenSource, value))
                {
                    return;
                }

                _cancellationTokenSource = value;
                RaisePropertyChanged();
            }
        }

        private string subOmschrijving;
        [JsonIgnore]
        public string SubOmschrijving
        {
            get
            {
                // An explicitly set value wins; otherwise the text is derived in order: assignment
                // module, then URL source, then type description with size.
                if (!string.IsNullOrEmpty(subOmschrijving))
                {
                    return subOmschrijving;
                }

                if (ModuleSoort == ModuleSoort.Opdracht)
                {
                    return "opdracht";
                }

                if(BronSoort == BronSoort.Url)
                {
                    return Url;
                }
                
                // For a PDF with Grootte above zero this gives "document (" plus the formatted
                // size plus ")"; with Grootte 0 only the description is shown, which is empty for
                // unlisted types.
                return ContentTypeOmschrijving + (Grootte > 0 ? " (" + DisplayBestandsGrootte + ")" : string.Empty);
            }
            set
            {
                // Ordinal comparison; setting null or empty clears the override, and the getter
                // falls back to the derived text.
                if (string.Equals(subOmschrijving, value, StringComparison.Ordinal))
                {
                    return;
                }

                subOmschrijving = value;
                RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public string DisplayBestandsGrootte
        {
            get
            {
                // Formatting is delegated to Helpers.BestandsGrootteToString.
                return Helper.Helpers.BestandsGrootteToString(Grootte);
            }
        }

        [JsonIgnore]
        private CancellationTokenSource _cancellationTokenSource;

        private bool downloadInProgress;

        [JsonIgnore]
        public long DownloadedFileSize
        {
            get { return downloadedFileSize; }
            set
            {
                if (downloadedFileSize == value)
                    return;

                downloadedFileSize = value;
                // The three derived properties all read DownloadedFileSize, so each is announced
                // along with the property itself.
                RaisePropertyChanged(nameof(DownloadedPercentage));
                RaisePropertyChanged(nameof(DownloadedPercentageDisplay));
                RaisePropertyChanged(nameof(DownloadState));
                RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public double DownloadedPercentage
        {
            get
            {
                // Guards the division; a zero-size attachment always reports 0.
                if(Grootte == 0)
                {
                    return 0;
                }
                // The ratio is rounded to a whole percent and returned as a fraction in steps of
                // 0.01: 456 of 1000 gives 45.6, rounds to 46 and returns 0.46. Math.Round rounds
                // halves to even.
                return (int)Math.Round(((double)DownloadedFileSize / Grootte) * 100) / 100.0;
            }
        }

        [JsonIgnore]
        public string DownloadedPercentageDisplay
        {
            get
            {
                // The percentage text appears only while a download runs or is left partial;
                // finished and not-started attachments show an empty string.
                if (DownloadState != DownloadState.Partial && DownloadState != DownloadState.Downloading)
                {
                    return string.Empty;
                }

                // Example: a fraction of 0.5 displays as "50 %".
                return $"{(int)(DownloadedPercentage * 100)} %";
            }
        }

        [JsonIgnore]
        public bool DownloadInProgress
        {
            get { return downloadInProgress; }
            set
            {
                if (downloadInProgress == value)
                    return;

                downloadInProgress = value;
                // DownloadState reads this flag and the display text depends on DownloadState, so
                // both are announced.
                RaisePropertyChanged(nameof(DownloadState));
                RaisePropertyChanged(nameof(DownloadedPercentageDisplay));
                RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public DownloadState DownloadState
        {
            get
            {
                // Anything not sourced as a file counts as downloaded regardless of size; because
                // of rounding, 999 of 1000 already reads as 1 and therefore Downloaded.
                if (DownloadedPercentage == 1 || BronSoort != BronSoort.Bestand)
                {
                    return DownloadState.Downloaded;
                }
                else if (DownloadedPercentage == 0)
                {
                    // Fractions that round to zero, such as 4 of 1000, report NotDownloaded even
                    // though some data exists.
                    return DownloadState.NotDownloaded;
                }
                else if (downloadInProgress)
                {
                    return DownloadState.Downloading;
                }
                else
                {
                    // A non-zero, incomplete fraction with no active download, such as 0.40 after
                    // a stop, is Partial.
                    return DownloadState.Partial;
                }
            }
        }

        private bool showIndicatorBeforeDownloadStart;

        [JsonIgnore]
        public bool ShowIndicatorBeforeDownloadStart
        {
            get
            {
                return showIndicatorBeforeDownloadStart;
            }

            set
            {
                if (showIndicatorBeforeDownloadStart == value)
                {
                    return;
                }

                showIndicatorBeforeDownloadStart = value;
                RaisePropertyChanged();
            }
        }

        private int aantalBijlagenInMap;

        [JsonIgnore]
        public int AantalBijlagenInMap
        {
            get
            {
                return aantalBijlagenInMap;
            }
            set
            {
                if (aantalBijlagenInMap == value)
                {
                    return;
                }
                aantalBijlagenInMap = value;

                // The folder count feeds ContentTypeOmschrijving and, through it, SubOmschrijving,
                // so both are announced.
                RaisePropertyChanged(nameof(ContentTypeOmschrijving));
                RaisePropertyChanged(nameof(SubOmschrijving));
                RaisePropertyChanged();
            }
        }

        private long downloadedFileSize;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Handlers run synchronously on the thread that set the property.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
