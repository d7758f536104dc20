/*
 * Moves admin records and certificates between the local database and the cloud sync payloads, in
 * both directions. Admin downloads go through UpdateAdminData, which saves clients, installations,
 * contractors, engineers and settings inside one transaction. Certificate downloads go through
 * HandleCertUpdates: it removes deleted certificates, adds placeholder rows for unknown ones, then
 * downloads each certificate and rebuilds its rows with UpdateCertData under its own savepoint.
 * UpdateCertificates instead applies a whole batch in one transaction with an inline mapper.
 * Uploads are built by GetAdminDataPost, GetCertDataPost and GetCertificateData, which give unsent
 * rows GUID external references and convert them to DTOs with images read from disk as Base64.
 * Four static lists cache whole tables for UpdateCertData and GetCertificateData; they are filled
 * on first use and cleared only by FinishSync.
 */
using BelsaBex.Enums;
using BelsaBex.Models;
using BelsaBex.TransferModels;
using System.Diagnostics;
using System.Globalization;
using BelsaBex.Views.Generic;
using IxsaNia;
using IxsaNia.Models;
using IxsaNia.TransferModels;
using AutoMapper;

namespace BelsaBex.Helpers{
    public static class UpdateManager {
        /// <summary>
        /// Whole-table caches shared by UpdateCertData and GetCertificateData. Each is loaded only
        /// when it is null, so a sync that handles many certificates reads each table once. Rows
        /// added locally while a list is set are not seen until FinishSync nulls it and the next
        /// use reloads it.
        /// </summary>
        private static List<contractor> allContractors;
        private static List<engineer> allEngineers;
        private static List<client> allClients;
        private static List<installation> allInstallations;

        /// <summary>
        /// When this is non-empty, SaveContractors looks up the contractor with this external
        /// reference after its loop and stores that contractor's local id as default_contractor_id.
        /// It does so only while that setting is still empty.
        /// </summary>
        public static string DefaultContractorRef { get; set; }

        /// <summary>
        /// Applies one admin download inside a single database transaction, saving clients,
        /// installations, contractors, engineers and then settings. Every step runs between
        /// BeginTransaction and Commit. An exception from any step lands in the catch block, which
        /// logs it, rolls back and returns Error with the exception message in Errors.
        /// </summary>
        public static SyncResult UpdateAdminData(CheckUpdatesDto checkUpdatesDto)
        {
            SyncResult syncResult = new SyncResult();
            try
            {
                // The transaction is opened before the first write, so the records and settings
                // saved below commit together or roll back together.
                AppSettings.Database.BeginTransaction();
                // Enumerable.Any throws on a null list, so all four lists must be non-null; a null
                // one ends in the catch block and the whole update is rolled back. Settings on its
                // own, with every list empty, is enough to enter this branch.
                if ((checkUpdatesDto.Installations.Any() || checkUpdatesDto.Clients.Any() || checkUpdatesDto.Engineers.Any() || checkUpdatesDto.RelatedCompanies.Any() || checkUpdatesDto.Settings != null))
                {
                    // The Save methods store a parent only as an external reference string
                    // (ClientExternalReference, RelatedCompanyExternalReference), not as a local
                    // id. A child therefore does not need its parent's row to exist yet.
                    SaveClients(checkUpdatesDto.Clients);
                    SaveInstallations(checkUpdatesDto.Installations);
                    SaveContractors(checkUpdatesDto.RelatedCompanies);
                    SaveEngineers(checkUpdatesDto.Engineers);
                    // UpdateSettings handles a null Settings itself; it only writes a log line
                    // then.
                    UpdateSettings(checkUpdatesDto.Settings);
                }
                else
                {
                    SyncProgress.SetText("No admin data found.");
                }
               
                // This is written even when no admin data came back, so the server time of this
                // check is stored. GetAdminDataPost later sends this value as SinceDate.
                AppSettings.SetSetting("last_updated", checkUpdatesDto.ServerTime);
                // The role reported by the server is stored under the engineer setting key on
                // every successful pass.
                AppSettings.SetSetting("engineer", checkUpdatesDto.CurrentRole);

                LogManager.AddAction("Saving complete, commiting to database");
                // Commit is reached only when every save above finished without throwing.
                AppSettings.Database.Commit();
                syncResult.Status = SynnStatus.Success;

            }
            catch (Exception ex)
            {
                syncResult.Status = SynnStatus.Error;
                syncResult.Errors.Add("Update admin data failed: " + ex.Message);
                LogManager.AddError(ex);
                LogManager.AddAction("Rolling back transation");
                // Rollback reverts the database writes only. Signature and logo files that
                // SaveEngineers and SaveContractors have already written stay on disk.
                AppSettings.Database.Rollback();
            }

            // Status is Success only when Commit ran. Otherwise it is Error, with one message
            // added to Errors.
            return syncResult;
        }

        /// <summary>
        /// Runs to the end before UpdateAdminData commits, so its settings writes are part of the
        /// transaction and an exception reaches the caller's catch block, which rolls it back.
        /// </summary>
        private static void UpdateSettings(AppSettingDto settings)
        {
           
            // A null settings object changes no setting and only writes a log line.
            if (settings != null )
            {
                LogManager.AddAction("has settings");
               SyncProgress.SetText("Saving settings 1/1");
                // The raw colour string is stored as given. It is also split into its three
                // components further down.
                AppSettings.SetSetting("primary_color", settings.PrimaryColor);
                // TableHeaderColor is stored upper-cased as pdf_template. A null value throws
                // here, and UpdateAdminData then rolls back the whole admin update.
                AppSettings.SetSetting("pdf_template", settings.TableHeaderColor.ToUpper());
                LogManager.AddAction("Setting template: " + settings.TableHeaderColor);
                // Boolean flags here are stored as "Yes" for true and an empty string for false.
                // The auto_sync_prompt_accepted check below reads the same form.
                AppSettings.SetSetting("auto_ref", settings.AutoGenerateCertNumber ? "Yes" : "");
                AppSettings.SetSetting("ref_next_number", settings.NextCertNumber.ToString());
                AppSettings.SetSetting("ref_prefix", settings.CertNumberPrefix);
                AppSettings.SetSetting("ref_suffix", settings.CertNumberSuffix);
                // After the user has answered the auto-sync prompt with "Yes", the two sync flags
                // are left at their current values and the server's values are ignored.
                if (AppSettings.GetSetting("auto_sync_prompt_accepted") != "Yes")
                {
                    AppSettings.SetSetting("auto_cloud_sync", settings.AutomaticCloudSync ? "Yes" : "");
                    AppSettings.SetSetting("sync_over_wifi", settings.SyncOverWifi ? "Yes" : "");
                }
                // This flag uses the strings "true" and "false" instead of the "Yes"/"" form
                // above, so code that reads engineer_change_settings must compare against those.
                AppSettings.SetSetting("engineer_change_settings", settings.EngineerCanChangeSettings ? "true" : "false");

                // The colour is split on commas: "rgb(12,34,56)" gives the parts "rgb(12", "34"
                // and "56)". After the replacements these become Red "12", Green "34" and Blue
                // "56". A value with fewer than three comma-separated parts throws
                // IndexOutOfRangeException, which rolls back the whole admin update.
                if (!string.IsNullOrEmpty(settings.PrimaryColor))
                {
                    string Red = settings.PrimaryColor.Split(',')[0]?.Replace("rgb(", "");
                    string Green = settings.PrimaryColor.Split(',')[1];
                    string Blue = settings.PrimaryColor.Split(',')[2].Replace(")", "");
                    AppSettings.SetSetting("primary_red", Red);
                    AppSettings.SetSetting("primary_green", Green);
                    AppSettings.SetSetting("primary_blue", Blue);
                }


                
            }
            else
            {
                LogManager.AddAction("settings null");
            }

          
          
          
        }

        /// <summary>
        /// Upserts the engineers sent by the server for the signed-in profile, keyed by
        /// ExternalReference, and writes their signature images to disk. It always returns true.
        /// Failures reach UpdateAdminData only as exceptions.
        /// </summary>
        private static bool SaveEngineers(List<EngineerDto> engineersDto)
        {
             if(engineersDto.Any())
                 {
                    // The progress bar is reset to 0 of Count before the loop. It advances once
                    // per DTO, skipped deletions included.
                    SyncProgress.SetText("Saving engineer data 0/" + engineersDto.Count);
                    SyncProgress.ShowProgressBar();
                    SyncProgress.SetTotal(engineersDto.Count);
                    SyncProgress.SetProgressOnCurrent(0);
                    int cur = 0;
                    // Signature images live in a Signatures folder under the app data directory.
                    // CreateDirectory leaves an existing folder as it is.
                    var sigDir = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "Signatures");
                    Directory.CreateDirectory(sigDir);
                    LogManager.AddAction("has engineers");
                   
                     // The table is read once, before the loop, and rows created inside the loop
                     // are not added to engs. So if a reference appears twice in engineersDto and
                     // has no existing row, two new rows are saved.
                     var engs = AppSettings.Database.Table<engineer>().ToList();
                    foreach (var engineer in engineersDto)
                     {
                         cur++;
                         SyncProgress.SetText("Saving engineer data " + cur + "/" + engineersDto.Count);
                         SyncProgress.SetProgressOnCurrent(cur);
                         // A row counts as a match only if it belongs to the current profile. The
                         // same reference under another LocalUserId gets a row of its own.
                         var x = engs.FirstOrDefault(x => x.LocalUserId == Globals.UserProfile.id && x.ExternalReference == engineer.ExternalReference);
                         // A deletion for an engineer that was never stored locally is skipped. A
                         // deletion for a known engineer is kept as a row with IsDeleted set
                         // rather than removed.
                         if (x == null && engineer.IsDeleted)
                             continue;
                         if(x == null)
                         {
                            x = new engineer();
                         }
                         // Server rows are marked locked and synced. GetEngineers selects only
                         // rows that are neither, so these are not uploaded again.
                         x.IsLocked = true;
                         x.IsSynced = true;
                         x.address1 = engineer.Address1;
                         x.address2 = engineer.Address2;
                         x.address3 = engineer.Address3;
                         x.town = engineer.Town;
                         x.county = engineer.County;
                         x.postcode = engineer.PostCode;
                         x.contact_no = engineer.ContactNumber;
                         x.contact_email = engineer.ContactEmail;
                         x.position = engineer.Position ;
                         x.ExternalReference = engineer.ExternalReference;
                         x.name = engineer.Name;
                         x.serial_multifunction = engineer.MultifunctionSerialNo;
                         x.serial_continuity = engineer.ContinuitySerialNumber;
                         x.serial_resistance = engineer.ResistanceSerialNumber;
                         x.serial_earth_fault = engineer.EarthFaultSerialNumber;
                         x.serial_rcd = engineer.RcdSerialNumber;
                         x.serial_other = engineer.OtherSerialNumber;
                         x.RelatedCompanyExternalReference = engineer.RelatedCompanyExternalReference;
                         x.IsDeleted = engineer.IsDeleted;
                         x.LocalUserId = Globals.UserProfile.id;
                        // Only a non-empty Base64 signature replaces the image; otherwise
                        // signature_url keeps its previous value. Invalid Base64 throws
                        // FormatException from Convert.FromBase64String, and UpdateAdminData
                        // catches it.
                        if (!string.IsNullOrEmpty(engineer.Signature)){
                            string SigFile = FileManager.GetFileName(engineer.SignatureFileName);
                            byte[] imageBytes = Convert.FromBase64String(engineer.Signature);
                            // WriteAllBytes overwrites any existing file of the same name. A
                            // changed signature that keeps its file name therefore replaces the
                            // old image in place.
                            File.WriteAllBytes(Path.Combine(sigDir, SigFile), imageBytes);
                            // The stored path is relative to the app data directory. GetEngineers
                            // takes its file name again and reads it from the Signatures folder.
                            x.signature_url =  Path.Combine("Signatures", SigFile);
                        }

                        x.Save(false, true);

                     }
                 }

            
            return true;
        }
        /// <summary>
        /// Upserts the contractors (related companies) for the signed-in profile and replaces their
        /// logo files. Logos that are replaced are queued for deletion. After the loop, a default
        /// contractor id is stored if none is set yet. It always returns true.
        /// </summary>
        private static bool SaveContractors(List<RelatedCompanyDto> companiesDto)
        {
            if (companiesDto.Any())
            {
                SyncProgress.SetText("Saving company data 0/" + companiesDto.Count);
                SyncProgress.ShowProgressBar();
                SyncProgress.SetTotal(companiesDto.Count);
                SyncProgress.SetProgressOnCurrent(0);
                int cur = 0;
                // The logo folder comes from FileManager.CompanyLogoFolder and is not created
                // here, unlike the Signatures folder in SaveEngineers.
                var logDir = FileManager.CompanyLogoFolder;
                LogManager.AddAction("Has Contractors");
                
                 // One read of the table serves every lookup in the loop. As with engineers, new
                 // rows created in the loop are not added to this list.
                 var cons = AppSettings.Database.Table<contractor>().ToList();
                foreach (var relatedCompany in companiesDto)
                {
                    cur++;
                    SyncProgress.SetText("Saving company data " + cur + "/" + companiesDto.Count);
                    SyncProgress.SetProgressOnCurrent(cur);
                    var x = cons.FirstOrDefault(x => x.LocalUserId == Globals.UserProfile.id && x.ExternalReference == relatedCompany.ExternalReference);
                    // An unknown contractor that arrives already deleted is skipped. A known one
                    // is kept with IsDeleted set.
                    if (x == null && relatedCompany.IsDeleted)
                        continue;
                    if (x == null)
                    {
                        x = new contractor();
                    }
                    x.IsLocked = true;
                    x.IsSynced = true;
                    x.address1 = relatedCompany.Address1;
                    x.address2 = relatedCompany.Address2;
                    x.address3 = relatedCompany.Address3;
                    x.town = relatedCompany.Town;
                    x.county = relatedCompany.County;
                    x.postcode = relatedCompany.PostCode;
                    x.contact_name = relatedCompany.ContactName;
                    x.contact_no = relatedCompany.ContactNumber;
                    x.contact_email = relatedCompany.ContactEmail;
                    x.ExternalReference = relatedCompany.ExternalReference;
                    x.name = relatedCompany.Name;
                    x.governing_body = relatedCompany.GoverningBody;
                    x.enrolment_no = relatedCompany.EnrollmentNumber;
                    x.branch_no = relatedCompany.BranchNumber;
                    x.LocalUserId = Globals.UserProfile.id;
                    // This check runs before logo_url is overwritten below. An existing logo is
                    // queued in ContractorLogosToDelete when its file name differs from the
                    // incoming LogoFileName. An unchanged name keeps the file. A new contractor
                    // has no logo_url yet, so nothing is queued for it.
                    if (!string.IsNullOrEmpty(x.logo_url) && FileManager.GetFileName(x.logo_url) != relatedCompany.LogoFileName)
                    {
                        AddLogoForDeletion(x.logo_url);
                    }
                    // The flag is copied as sent. The default_contractor_id setting is handled
                    // separately after the loop.
                    x.IsDefaultAccountContractor = relatedCompany.IsDefaultAccountContractor;
                    x.IsDeleted = relatedCompany.IsDeleted;
                    // An empty Logo clears logo_url to "", so a contractor whose logo was removed
                    // on the server loses its local link. The old file was queued above only when
                    // its name differs from LogoFileName.
                    if (!string.IsNullOrEmpty(relatedCompany.Logo))
                    {
                        string logoFileName = FileManager.GetFileName(relatedCompany.LogoFileName);
                        byte[] imageBytes = Convert.FromBase64String(relatedCompany.Logo);
                        File.WriteAllBytes(Path.Combine(logDir, logoFileName), imageBytes);
                        // The stored path begins with the CLogos folder name. GetRelatedCompanies
                        // later keeps only its file name and reads the file back from
                        // CompanyLogoFolder.
                        x.logo_url = Path.Combine("CLogos", logoFileName);
                    }
                    else
                    {
                        x.logo_url = "";
                    }

                    x.Save(false, true);
                    
                }
            }
            // This runs whether or not any companies came down, so a default reference is still
            // resolved against rows saved in earlier syncs.
            if (!string.IsNullOrEmpty(UpdateManager.DefaultContractorRef))
            {
                // This reads the table again rather than cons, so contractors created in the loop
                // above are found. The lookup does not filter by LocalUserId.
                var contractor = AppSettings.Database.Table<contractor>().FirstOrDefault(x => x.ExternalReference == DefaultContractorRef);
                // An existing default_contractor_id is never overwritten here. The setting holds
                // the contractor's local id as a decimal string.
                if (contractor != null && string.IsNullOrEmpty(AppSettings.GetSetting("default_contractor_id")))
                {
                    AppSettings.SetSetting("default_contractor_id", contractor.id.ToString());
                }
            }

            return true;
        }

        /// <summary>
        /// Upserts the clients sent by the server for the signed-in profile, keyed by
        /// ExternalReference. It follows the same rules as the other Save methods: unknown
        /// deletions are skipped, and known deletions are kept with IsDeleted set. No files are
        /// involved.
        /// </summary>
        private static void SaveClients(List<ClientDto> clientsDto)
        {
            if ( clientsDto.Any())
            {
                SyncProgress.SetText("Saving client data 0/" + clientsDto.Count);
                SyncProgress.ShowProgressBar();
                SyncProgress.SetTotal(clientsDto.Count);
                SyncProgress.SetProgressOnCurrent(0);
                LogManager.AddAction("Has Clients");
                
                 // The table is loaded once; the loop matches every client against this snapshot.
                 var clis = AppSettings.Database.Table<client>().ToList();
                int cur = 0;
                foreach (var client in clientsDto)
                {
                    cur++;
                    SyncProgress.SetText("Saving client data " + cur + "/" + clientsDto.Count);
                    SyncProgress.SetProgressOnCurrent(cur);
                    var x = clis.FirstOrDefault(x => x.LocalUserId == Globals.UserProfile.id && x.ExternalReference == client.ExternalReference);
                     if (x == null && client.IsDeleted)
                         continue;
                     if (x == null)
                     {
                         x = new client();
                     }
                     // Locked and synced together keep GetClients from picking this row up for
                     // upload.
                     x.IsLocked = true;
                     x.IsSynced = true;
                     x.address1 = client.Address1;
                     x.address2 = client.Address2;
                     x.address3 = client.Address3;
                     x.town = client.Town;
                     x.county = client.County;
                     x.postcode = client.PostCode;
                     x.contact_name = client.ContactName;
                     x.contact_no = client.ContactNumber;
                     x.contact_email = client.ContactEmail;
                     x.ExternalReference = client.ExternalReference;
                     x.name = client.Name;
                     x.reference = client.Reference;
                     x.IsDeleted = client.IsDeleted;
                     x.LocalUserId = Globals.UserProfile.id;
                     x.Save(false, true);
                }
            }
            
        }
        /// <summary>
        /// Upserts installations. The parent client is recorded only as ClientExternalReference, so
        /// the client's local id is not needed here and clients saved earlier in the same run do
        /// not have to be reloaded.
        /// </summary>
        private static void SaveInstallations(List<InstallationDto> installationDtos)
        {
            if (installationDtos.Any())
            {
                SyncProgress.SetText("Saving installation data 0/" + installationDtos.Count);
                SyncProgress.ShowProgressBar();
                SyncProgress.SetTotal(installationDtos.Count);
                SyncProgress.SetProgressOnCurrent(0);
                int cur = 0;
                LogManager.AddAction("Has Installations");
                 // This snapshot is matched on both LocalUserId and ExternalReference, as in the
                 // other Save methods.
                 var ins = AppSettings.Database.Table<installation>().ToList();
                foreach (var installation in installationDtos)
                {
                    cur++;
                    SyncProgress.SetText("Saving installation data " + cur + "/" + installationDtos.Count);
                    SyncProgress.SetProgressOnCurrent(cur);
                    var x = ins.FirstOrDefault(x => x.LocalUserId == Globals.UserProfile.id && x.ExternalReference == installation.ExternalReference);
                     // A deletion for an installation never stored locally is dropped. A known one
                     // stays as a row with IsDeleted set.
                     if (x == null && installation.IsDeleted)
                         continue;
                     if (x == null)
                     {
                         x = new installation();
                     }
                     x.IsLocked = true;
                     x.IsSynced = true;
                     x.address1 = installation.Address1;
                     x.address2 = installation.Address2;
                     x.address3 = installation.Address3;
                     x.town = installation.Town;
                     x.county = installation.County;
                     x.postcode = installation.PostCode;
                     x.contact_no = installation.ContactNumber;
                     x.contact_email = installation.ContactEmail;
                     x.ExternalReference = installation.ExternalReference;
                     x.occupiers = installation.Occupiers;
                     x.reference = installation.Reference;
                     x.ClientExternalReference = installation.ClientExternalReference;
                     x.IsDeleted = installation.IsDeleted;
                     x.LocalUserId = Globals.UserProfile.id;
                     x.Save(false, true);
                }
             }
           
        }

        /// <summary>
        /// Queues a logo path for later deletion, once per path. A path that is already queued
        /// returns early, so repeated syncs that replace the same logo add no duplicates. The file
        /// itself is not touched here.
        /// </summary>
        public static void AddLogoForDeletion(string path)
        {
            var existing = AppSettings.Database.Table<ContractorLogosToDelete>().FirstOrDefault(x => x.Path == path);
            if (existing != null)
                return;

            var newLogoDel = new ContractorLogosToDelete { Path = path };
            newLogoDel.Save(true, true);
        }

        /// <summary>
        /// Builds the admin upload from rows of the signed-in profile that are neither synced nor
        /// locked. The stored last_updated time is sent as SinceDate and the stored access_key is
        /// sent with it.
        /// </summary>
        public static async Task<CheckUpdatesDto> GetAdminDataPost()
        {
            var dto = new CheckUpdatesDto
            {
                SinceDate = AppSettings.GetSetting("last_updated"),
                access_key = AppSettings.GetSetting("access_key"),
            };


            // Clients are gathered before installations, and companies before engineers. Rows that
            // just received a GUID therefore already carry it when the child getters look up their
            // parent's ExternalReference.
            dto.Clients = GetClients();
            dto.Installations = GetInstallations();
            dto.RelatedCompanies = await GetRelatedCompanies();
            dto.Engineers = await GetEngineers();

            return dto;
          }

        /// <summary>
        /// Reads the whole client table into memory and keeps the current profile's rows that are
        /// unsent and not locked. A row without an ExternalReference gets a new GUID and is saved
        /// first, so SaveClients can match the server's copy to this row on a later download.
        /// </summary>
        private static List<ClientDto> GetClients()
        {
            var clients = AppSettings.Database.Table<client>().ToList().Where(x => x.LocalUserId == Globals.UserProfile.id && !x.IsSynced && !x.IsLocked).ToList();
            foreach (var cli in clients)
            {
                if (string.IsNullOrEmpty(cli.ExternalReference))
                {
                    cli.ExternalReference = Guid.NewGuid().ToString();
                    cli.Save(true, true);
                }
            }

            // Only name, reference, address and contact fields are sent. IsDeleted is not part of
            // this DTO, and deleted clients are not filtered out.
            return clients.Select(x => new ClientDto
            {
                Address1 = x.address1,
                Address2 = x.address2,
                Address3 = x.address3,
                Town = x.town,
                County = x.county,
                PostCode = x.postcode,
                ContactName = x.contact_name,
                ContactEmail = x.contact_email,
                ContactNumber = x.contact_no,
                ExternalReference = x.ExternalReference,
                Name = x.name,
                Reference = x.reference
            }).ToList();
        }

        /// <summary>
        /// Selects installations the same way as GetClients. Each one also gets its parent client's
        /// external reference, saved locally and sent in the DTO.
        /// </summary>
        private static List<InstallationDto> GetInstallations() 
        {
            var installations = AppSettings.Database.Table<installation>().ToList().Where(x => x.LocalUserId == Globals.UserProfile.id && !x.IsSynced && !x.IsLocked).ToList();
            // All clients are loaded, not only unsent ones, because an installation's parent may
            // be a client that has already been synced.
            var clients = AppSettings.Database.Table<client>().ToList();
            foreach(var insta in installations)
            {
                if (string.IsNullOrEmpty(insta.ExternalReference))
                {
                    insta.ExternalReference = Guid.NewGuid().ToString();
                    insta.Save(true, true);
                }

                // The parent is found by local client_id; with no match, ClientExternalReference
                // becomes null. The row is saved again so the resolved reference is also kept
                // locally.
                insta.ClientExternalReference = clients.FirstOrDefault(x => x.id == insta.client_id)?.ExternalReference;
                insta.Save(true, true);
            }
            return installations.Select(x => new InstallationDto { 
                Address1 = x.address1,
                Address2 = x.address2,
                Address3 = x.address3,
                Town = x.town,
                County = x.county,
                PostCode = x.postcode,
                ContactEmail = x.contact_email,
                ContactNumber = x.contact_no,
                ExternalReference = x.ExternalReference,
                ClientExternalReference = x.ClientExternalReference,
                Occupiers = x.occupiers,
                Reference = x.reference
            }).ToList();
        }

        /// <summary>
        /// Uses the same selection as the other getters, but deleted contractors are also left out.
        /// The default contractor is flagged, and each logo is attached as Base64.
        /// </summary>
        private static async Task<List<RelatedCompanyDto>> GetRelatedCompanies()
        {
            var relatedCompanies = AppSettings.Database.Table<contractor>().ToList().Where(x => x.LocalUserId == Globals.UserProfile.id && !x.IsSynced && !x.IsLocked && !x.IsDeleted).ToList();
            foreach (var rel in relatedCompanies)
            {
                if (string.IsNullOrEmpty(rel.ExternalReference))
                {
                    rel.ExternalReference = Guid.NewGuid().ToString();
                    rel.Save(true, true);
                }
            }
           // Every DTO starts with IsDefaultAccountContractor false and Logo holding the local
           // relative path. Both values are corrected below.
           var companies = relatedCompanies.Select(x => new RelatedCompanyDto
            {
                Address1 = x.address1,
                Address2 = x.address2,
                Address3 = x.address3,
                Town = x.town,
                County = x.county,
                PostCode = x.postcode,
                ContactName = x.contact_name,
                ContactEmail = x.contact_email,
                ContactNumber = x.contact_no,
                ExternalReference = x.ExternalReference,
                GoverningBody = x.governing_body,
                EnrollmentNumber = x.enrolment_no,
                BranchNumber = x.branch_no,
                Logo = x.logo_url,
                IsDefaultAccountContractor = false,
                Name = x.name
            }).ToList();
            // Convert.ToInt32 throws FormatException on a non-numeric setting. Nothing catches it
            // in this method or in GetAdminDataPost.
            if (!string.IsNullOrEmpty(AppSettings.GetSetting("default_contractor_id")))
            {
                int defconId = Convert.ToInt32( AppSettings.GetSetting("default_contractor_id"));
                // The setting holds the local contractor id, so the match goes through that
                // contractor's external reference.
                var defconRef = relatedCompanies.FirstOrDefault(r => r.id == defconId)?.ExternalReference;
                // Only a default contractor that is itself in this upload is flagged. If it is
                // synced or locked, defconRef is null, and no DTO matches because each one got a
                // non-empty reference above.
                var defaultcontractor = companies.FirstOrDefault(c => c.ExternalReference == defconRef);
                if(defaultcontractor !=null)
                {
                    defaultcontractor.IsDefaultAccountContractor = true;
                }
            }

            foreach (var com in companies)
            {
                // Logo is reduced to the bare file name, and the file's bytes go into LogoBase64,
                // read from CompanyLogoFolder under that name. A missing file throws from
                // File.ReadAllBytes, and the exception reaches the caller of GetAdminDataPost.
                if (!string.IsNullOrEmpty(com.Logo))
                {
                        string logoArchFile = FileManager.GetFileName(com.Logo);
                        string CompLogoPath = Path.Combine(FileManager.CompanyLogoFolder, logoArchFile);
                     com.Logo = logoArchFile;
                        com.LogoBase64 = GetImageBase64Async(CompLogoPath);
                }
            }


            return companies;
        }

        /// <summary>
        /// Selects unsent, unlocked engineers of the current profile; deleted ones are not filtered
        /// out. The owning company's reference is resolved for each, and signatures are attached as
        /// Base64.
        /// </summary>
        private static async Task<List<EngineerDto>> GetEngineers()
        {
            var engineers = AppSettings.Database.Table<engineer>().ToList().Where(x => x.LocalUserId == Globals.UserProfile.id && !x.IsSynced && !x.IsLocked).ToList();
            var contractors = AppSettings.Database.Table<contractor>().ToList();
            foreach (var eng in engineers)
            {
                if (string.IsNullOrEmpty(eng.ExternalReference))
                {
                    eng.ExternalReference = Guid.NewGuid().ToString();
                    eng.Save(true, true);
                }
                // The parent company is found by local contractor_id across all contractors and is
                // null when none matches. The row is saved so the reference is kept locally as
                // well.
                eng.RelatedCompanyExternalReference = contractors.FirstOrDefault(x => x.id == eng.contractor_id)?.ExternalReference;
                eng.Save(true, true);
            }
            var engDtos = engineers.Select(x => new EngineerDto
            {    
                Address1 = x.address1,
                Address2 = x.address2 ,
                Address3 = x.address3 ,
                Town =  x.town ,
                County =  x.county,
                PostCode =  x.postcode ,
                ContactEmail =  x.contact_email ,
                ContactNumber =  x.contact_no,
                ExternalReference = x.ExternalReference,
                Name =  x.name,
                Position =  x.position ,
                Signature =  x.signature_url ,
                MultifunctionSerialNo =  x.serial_multifunction ,
                ContinuitySerialNumber =  x.serial_continuity ,
                ResistanceSerialNumber =  x.serial_resistance ,
                EarthFaultSerialNumber =  x.serial_earth_fault ,
                RcdSerialNumber =  x.serial_rcd ,
                OtherSerialNumber =  x.serial_other ,
                RelatedCompanyExternalReference = x.RelatedCompanyExternalReference
            }).ToList();
            // A signature is attached only when the Signatures folder exists. When the folder is
            // missing, Signature keeps the stored relative path and no Base64 is sent. If the
            // folder exists but the file does not, File.ReadAllBytes throws.
            foreach (var engdto in engDtos)
            {
                if (!string.IsNullOrEmpty(engdto.Signature))
                {
                    var basePath = Microsoft.Maui.Storage.FileSystem.AppDataDirectory;
                    string SigFile = FileManager.GetFileName(engdto.Signature);
                    string SigPath = Path.Combine(basePath, "Signatures");
                     if (Directory.Exists(SigPath))
                    {
                        engdto.Signature = SigFile;
                        engdto.SignatureBase64 = GetImageBase64Async(Path.Combine(SigPath, SigFile));
                    
                    }

                }
            }
            return engDtos;
        }

        /// <summary>
        /// Reads the whole file synchronously and returns it as Base64, in which every 3 bytes
        /// become 4 characters, so a 30 KB image is sent as about 40 KB of text. A missing file
        /// throws, and each caller decides whether that is caught.
        /// </summary>
        private static string GetImageBase64Async(string file)
        {
            return Convert.ToBase64String(System.IO.File.ReadAllBytes(file));
        }

        /// <summary>
        /// Applies a batch of downloaded certificates inside one transaction. Deleted references
        /// are removed first. Then each certificate is found by ExternalReference or created, its
        /// child rows are replaced, and its links are resolved again by external reference. Any
        /// exception rolls back the whole batch. Results collects numbered checkpoints that are
        /// logged either way, so the last number in the log shows how far the batch got.
        /// </summary>
        public static async Task<SyncResult> UpdateCertificates(AppGetCertUpdatesDto resp)
        {

            AppGetCertUpdatesDto whatever = new AppGetCertUpdatesDto();
            SyncResult syncResult = new SyncResult();
            string Results = "";
            try
            {
               
                AppSettings.Database.BeginTransaction();
                // The mappings match InitialiseMapperConfig except for the emergency lighting
                // deviation map. Each date-string member is parsed with ParseExact and the
                // invariant culture, so it must be in "dd/MM/yyyy HH:mm:ss" form or the mapping
                // throws.
                var config = new MapperConfiguration(cfg =>
                {
                    cfg.CreateMap<certificate, CertificateDto>().ReverseMap();
                    cfg.CreateMap<certificate_details, CertificateDetailsDto>()
                        .ReverseMap()
                        .ForMember(e => e.schedule_date, opt => opt.MapFrom(src => DateTime.ParseExact(src.schedule_date, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)))
                        .ForMember(e => e.inspection_date, opt => opt.MapFrom(src => DateTime.ParseExact(src.inspection_date, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)));
                    cfg.CreateMap<minor_works, MinorWorksDto>()
                        .ReverseMap()
                        .ForMember(e => e.completed, opt => opt.MapFrom(src => DateTime.ParseExact(src.completed, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)))
                        .ForMember(e => e.next_inspection, opt => opt.MapFrom(src => DateTime.ParseExact(src.next_inspection, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)));
                    cfg.CreateMap<supply, SupplyDto>().ReverseMap();
                    cfg.CreateMap<board, BoardDto>().ReverseMap().ForMember(e => e.signed_date, opt => opt.MapFrom(src => DateTime.ParseExact(src.signed_date, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)));
                    cfg.CreateMap<observation, ObservationDto>().ReverseMap();
                    cfg.CreateMap<circuit, CircuitDto>().ReverseMap();
                    cfg.CreateMap<AssociatedImage, AssociatedImageDto>().ReverseMap();

                });
                Results += ". Mapper configured";

                // The table is loaded once for the deletions, with no LocalUserId filter, so a
                // listed reference matches a row of any profile.
                var certificates = AppSettings.Database.Table<certificate>().ToList();

                // DeletedCerts must be non-null. References with no local row are ignored.
                // LoadDetails runs first so that DeleteEverythingAsync has the child rows to
                // remove.
                foreach (var delCertRef in resp.DeletedCerts)
                {

                    var cert = certificates.FirstOrDefault(x => x.ExternalReference == delCertRef);
                    if(cert != null)
                    {
                        cert.LoadDetails(false, false);
                        await cert.DeleteEverythingAsync();
                    }
                }
                Results += ". Delete finished";

                var allAppUsers = AppSettings.Database.Table<OtherAppUsers>().ToList().Select(x => x.AppUserId).ToList();
                IMapper mapper = config.CreateMapper();
                Results += ". Mapper created";
                if (resp.Certificates!=null && resp.Certificates.Any())
                {
                    // These locals have the same names as the static caches and hide them. This
                    // method therefore always reads the tables fresh and leaves the caches
                    // untouched.
                    var allEngineers = AppSettings.Database.Table<engineer>().ToList();
                    var allClients = AppSettings.Database.Table<client>().ToList();
                    var allInstallations = AppSettings.Database.Table<installation>().ToList();
                    var allContractors = AppSettings.Database.Table<contractor>().ToList();

                    // The table is read a second time, after the deletions, so a certificate
                    // removed above cannot be matched and updated below.
                    var certs = AppSettings.Database.Table<certificate>().ToList();
                    Results += ". 1";
                    foreach (var certificate in resp.Certificates)
                    {
                        var cert = new certificate();
                        Results += ". 2";
                        // type and Version are set on the new object only. When an existing row is
                        // found below, cert is replaced by that row and these two values are not
                        // applied to it.
                        cert.type = (CertificateType)certificate.type;
                        cert.Version = certificate.Version;
                        bool isNew = false;

                        // Matching is by ExternalReference alone. A found row is loaded with its
                        // children so they can be deleted further down.
                        if (certs.FirstOrDefault(x => x.ExternalReference == certificate.ExternalReference) != null)
                        {
                            cert = certs.FirstOrDefault(x => x.ExternalReference == certificate.ExternalReference);
                            cert.LoadDetails(false, false);

                        }
                        else
                        {
                            // A newly created certificate takes one auto reference number, kept
                            // at the stored width: "007" gives "008", "099" gives "100". An empty
                            // or non-numeric value makes int.Parse throw.
                            Utility.IncreaseAutoCertNumbersIfRequired();
                            cert.ExternalReference = certificate.ExternalReference;
                            // Create runs before any child row is saved, because those rows take
                            // cert.id.
                            await cert.Create();
                            cert.LoadDetails(false, false);
                            // Status is taken from the server only for new certificates; an
                            // existing certificate keeps its local status.
                            cert.status = (CertificateStatus)certificate.status;
                            isNew = true;
                     
                        }
                        cert.LocalUserId = Globals.UserProfile.id;
                        Results += ". 3";
                        // For a new certificate, any boards loaded after Create are deleted when
                        // the download has boards of its own. The downloaded boards then take
                        // their place instead of being added beside them.
                        if(isNew)
                        {
                            if (certificate.Boards != null && certificate.Boards.Any())
                            {
                                foreach (var board in cert.boards)
                                {
                                    board.Delete(true);
                                }
                            }
                        }
                        cert.job_no = certificate.job_no;
                        cert.master_no = certificate.master_no ;
                        // A null value becomes "" here. This keeps the ToUpper calls in
                        // GetCertDataPost and GetCertificateData from failing for this row.
                        cert.client_is_installation = certificate.client_is_installation ?? "";
                        Results += ". 4";
                        // Each optional date is parsed only when it is present and is not the
                        // DateTime.MinValue text. A skipped date leaves the field unchanged, so an
                        // existing certificate keeps a value the server sent empty. A date in any
                        // other form throws and rolls back the batch.
                        if (!string.IsNullOrEmpty(certificate.design1_date) && certificate.design1_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                        {
                            cert.design1_date = (DateTime.ParseExact(certificate.design1_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        if (!string.IsNullOrEmpty(certificate.design2_date) && certificate.design2_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                        {
                            cert.design2_date = (DateTime.ParseExact(certificate.design2_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        if (!string.IsNullOrEmpty(certificate.construction_date) && certificate.construction_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                        {
                            cert.construction_date = (DateTime.ParseExact(certificate.construction_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        if (!string.IsNullOrEmpty(certificate.inspection1_date) && certificate.inspection1_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                        {
                            cert.inspection1_date = (DateTime.ParseExact(certificate.inspection1_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        if (!string.IsNullOrEmpty(certificate.inspection2_date) && certificate.inspection2_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                        {
                            cert.inspection2_date = (DateTime.ParseExact(certificate.inspection2_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        if (!string.IsNullOrEmpty(certificate.validate_date) && certificate.validate_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                        {
                            cert.validate_date = (DateTime.ParseExact(certificate.validate_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        cert.validate_pass = certificate.validate_pass;
                        cert.validate_message = certificate.validate_message;
                        cert.validate_failed_page = certificate.validate_failed_page ;
                        cert.design_departures = certificate.design_departures;
                        cert.design_exceptions = certificate.design_exceptions ;
                        cert.construction_departures = certificate.construction_departures ;
                        cert.construction_exceptions = certificate.construction_exceptions ;
                        cert.inspection_departures = certificate.inspection_departures;
                        cert.inspection_exceptions = certificate.inspection_exceptions ;
                        cert.ClientIsInstallation = certificate.client_is_installation ;
                        cert.amended_to_month = certificate.amended_to_month ;
                        cert.amended_to_year = certificate.amended_to_year;
                        if (!string.IsNullOrEmpty(certificate.next_due_date) && certificate.next_due_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                        {
                            cert.next_due_date = (DateTime.ParseExact(certificate.next_due_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        cert.IsReassigned = certificate.IsReassigned ;
                        // HasBeenClaimed is always cleared on download; the other flags are copied
                        // from the server.
                        cert.HasBeenClaimed = false;
                        cert.HasBeenCopied = certificate.HasBeenCopied;
                        cert.HasBeenCopyByName = certificate.HasBeenCopiedByName;
                        Results += ". 5";
                        // For an existing certificate, every child collection is deleted before
                        // the downloaded ones are inserted, so afterwards the certificate holds
                        // exactly what the server sent. Circuits are deleted before their board.
                        if (!isNew)
                        {
                            if (cert.certificate_details != null)
                            {
                                cert.certificate_details.Delete(true);
                            }

                            if (cert.minor_works != null)
                            {
                                cert.minor_works.Delete(true);
                            }

                            if (cert.observations != null)
                            {

                                await cert.DeleteObservationsAsync();

                            }


                            if (cert.main_supply != null)
                            {
                                cert.main_supply.Delete(true);
                            }

                            if (cert.additional_supplies != null)
                            {
                                foreach (var supp in cert.additional_supplies)
                                {
                                    supp.Delete(true);
                                }
                            }

                            if (cert.boards != null)
                            {
                                foreach (var board in cert.boards)
                                {
                                    if (board.circuits != null)
                                    {
                                        foreach (var circuit in board.circuits)
                                        {
                                            circuit.Delete(true);
                                        }
                                    }
                                    board.Delete(true);
                                }
                            }

                            if (cert.schedules != null)
                            {
                                
                                foreach (var schedule in cert.schedules)
                                {
                                    if (schedule.result != null)
                                    {
                                        schedule.result.Delete(true);
                                        // The deleted result object stays attached to its schedule
                                        // item with id 0. The schedule loop below updates and
                                        // saves that same object when the download has a result
                                        // for the item.
                                        schedule.result.id = 0;
                                    }
                                }

                            }
                        }
                        Results += ". 6";
                        // When the download has no Details, this stays an unsaved empty object and
                        // certificate_details_id is left unchanged.
                        var Details = new certificate_details();
                        if (certificate.Details != null)
                        {
                            Details = ((IMapperBase)mapper).Map<CertificateDetailsDto, certificate_details>(certificate.Details);
                            // schedule_engineer_id is 0 when no engineer in the table has that
                            // reference.
                            Details.schedule_engineer_id = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.Details.schedule_engineer_external_reference) == null ? 0 : allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.Details.schedule_engineer_external_reference).id;
                            Details.Save(false, true);
                            cert.certificate_details_id = Details.id;
                        }
                                  

                        if (certificate.MinorWorks != null)
                        {
                            var MW = ((IMapperBase)mapper).Map<MinorWorksDto, minor_works>(certificate.MinorWorks);

                            // Each mapped row is saved before its id is copied onto the
                            // certificate, so the certificate points at the new row.
                            MW.Save(false, true);
                            cert.minor_works_id = MW.id;
                        }
                        //Supplies
                        if (certificate.MainSupply != null)
                        {
                            var Main = ((IMapperBase)mapper).Map<SupplyDto, supply>(certificate.MainSupply);

                            Main.Save(false, true);
                            cert.main_supply_id = Main.id;
                        }
                        if (certificate.AdditionalSupplies != null && certificate.AdditionalSupplies.Any())
                        {
                            foreach (var ad in certificate.AdditionalSupplies)
                            {
                                var Addit = ((IMapperBase)mapper).Map<SupplyDto, supply>(ad);
                                // Additional supplies point back to the certificate through
                                // certificate_id instead of being referenced by it.
                                Addit.certificate_id = cert.id;
                                Addit.Save(false, true);
                            }
                        }

                        Results += ". 7";

                        //Boards
                        var brdList = new List<board>();
                        var circuitList = new List<circuit>();
                        // Boards and circuits are saved in a first pass so every circuit has an
                        // id. The second pass then sets supply_from, which can name a circuit on
                        // any board in the download, including one listed later.
                        if (certificate.Boards != null)
                        {
                            foreach (var board in certificate.Boards)
                            {
                                // Mapped boards keep the DTO's ExternalReference. The second pass
                                // uses it to find them again in brdList.
                                var brd = ((IMapperBase)mapper).Map<BoardDto, board>(board);
                                brd.certificate_id = cert.id;
                                // engineer_id is replaced only when the reference is non-empty and
                                // a local engineer has it; otherwise the mapped value stays.
                                if (!string.IsNullOrEmpty(board.engineer_external_reference) && allEngineers.FirstOrDefault(x => x.ExternalReference == board.engineer_external_reference)!=null)
                                {
                                    brd.engineer_id = allEngineers.FirstOrDefault(x => x.ExternalReference == board.engineer_external_reference).id;
                                }

                                brd.Save(false, true);
                                brdList.Add(brd);

                                if (board.Circuits != null)
                                {
                                    foreach (var circuit in board.Circuits)
                                    {
                                        var circ = ((IMapperBase)mapper).Map<CircuitDto, circuit>(circuit);
                                        circ.board_id = brd.id;
                                        circ.Save(false, true);
                                        circuitList.Add(circ);
                                    }
                                }

                            }

                            Results += ". 8";

                            foreach (var board in certificate.Boards.Where(x => !string.IsNullOrEmpty(x.supply_from_circuit_external_reference)))
                            {
                                // Only boards and circuits saved in this run are candidates. A
                                // supply circuit that is not in this download leaves supply_from
                                // as mapped.
                                var updateBoard = brdList.FirstOrDefault(x => x.ExternalReference == board.ExternalReference);
                                if (updateBoard != null)
                                {
                                    var supplyFrom = circuitList.FirstOrDefault(x => x.ExternalReference == board.supply_from_circuit_external_reference);
                                    if (supplyFrom != null)
                                    {
                                        updateBoard.supply_from = supplyFrom.id;
                                        updateBoard.Save(false, true);
                                    }
                                }
                            }

                            Results += ". 9";

                        }

                        // A link is set only when a local row with a non-empty matching reference
                        // exists. The emptiness check stops a null reference in the DTO from
                        // matching a local row that has no reference either. With no match, an
                        // existing certificate keeps its previous id.
                        var contr = allClients.FirstOrDefault(x => x.ExternalReference == certificate.client_external_reference);
                        if (contr != null && !string.IsNullOrEmpty(contr.ExternalReference))
                        {
                            cert.client_id = contr.id;
                        }
                        var parentInst = allInstallations.FirstOrDefault(x => x.ExternalReference == certificate.installation_external_reference);
                        if (parentInst != null && !string.IsNullOrEmpty(parentInst.ExternalReference))
                        {
                            cert.installation_id = parentInst.id;
                        }
                        var conDesign1 = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_design1_external_reference);
                        if (conDesign1 != null && !string.IsNullOrEmpty(conDesign1.ExternalReference))
                        {
                            cert.con_design1_id = conDesign1.id;
                        }
                        var conDesign2 = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_design2_external_reference);
                        if (conDesign2 != null && !string.IsNullOrEmpty(conDesign2.ExternalReference))
                        {
                            cert.con_design2_id = conDesign2.id;
                        }
                        var conConstruction = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_construction_external_reference);
                        if (conConstruction != null && !string.IsNullOrEmpty(conConstruction.ExternalReference))
                        {
                            cert.con_construction_id = conConstruction.id;
                        }
                        var conInpsection = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_inspection_external_reference);
                        if (conInpsection != null && !string.IsNullOrEmpty(conInpsection.ExternalReference))
                        {
                            cert.con_inspection_id = conInpsection.id;
                        }

                        // Engineer roles follow the same rule. The first inspection engineer is
                        // read from eng_inspection1_reference, which is the DTO's name for that
                        // field.
                        var engDesign1 = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_design1_external_reference);
                        if (engDesign1 != null && !string.IsNullOrEmpty(engDesign1.ExternalReference))
                        {
                            cert.eng_design1_id = engDesign1.id;
                        }
                        var engDesign2 = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_design2_external_reference);
                        if (engDesign2 != null && !string.IsNullOrEmpty(engDesign2.ExternalReference))
                        {
                            cert.eng_design2_id = engDesign2.id;
                        }
                        var engCon = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_con_external_reference);
                        if (engCon != null && !string.IsNullOrEmpty(engCon.ExternalReference))
                        {
                            cert.eng_con_id = engCon.id;
                        }
                        var engInspection1 = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_inspection1_reference);
                        if (engInspection1 != null && !string.IsNullOrEmpty(engInspection1.ExternalReference))
                        {
                            cert.eng_inspection1_id = engInspection1.id;
                        }
                        var engInspection2 = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_inspection2_external_reference);
                        if (engInspection2 != null && !string.IsNullOrEmpty(engInspection2.ExternalReference))
                        {
                            cert.eng_inspection2_id = engInspection2.id;
                        }

                        Results += ". 10";
                        //SCHEDULE RESULTS
                        if (cert.schedules != null)
                        {
                            // Results are matched by local schedule item id, so the server's
                            // schedule_item_id must equal item.id. ScheduleResults must be
                            // non-null whenever the certificate has schedules. An item with no
                            // matching DTO gets no saved result.
                            foreach (var item in cert.schedules)
                            {
                                var resultDto = certificate.ScheduleResults.FirstOrDefault(x => x.schedule_item_id == item.id);
                                if (resultDto != null)
                                {
                                    if (item.result == null)
                                    {
                                        // A new result links its schedule item and the certificate
                                        // by their local ids.
                                        item.result = new schedule_result
                                        {
                                            schedule_item_id = item.id,
                                            comment = resultDto.comment,
                                            result = (ScheduleResult)resultDto.scheduleresult,
                                            certificate_id = cert.id
                                        };
                                    }
                                    else
                                    {
                                        item.result.result = (ScheduleResult)resultDto.scheduleresult;
                                        item.result.comment = resultDto.comment;
                                    }
                                    item.result.Save(true, true);
                                }
                            }

                        }

                        Results += ". 11";
                        //Observations
                        if (certificate.Observations != null)
                        {
                            // Observations are inserted as new rows. For an existing certificate,
                            // the old ones were removed earlier by DeleteObservationsAsync.
                            foreach (var item in certificate.Observations)
                            {
                                var obs = ((IMapperBase)mapper).Map<ObservationDto, observation>(item);
                                obs.certificate_id = cert.id;
                                obs.result = (ScheduleResult)item.ScheduleResult;
                                // The circuit is searched only among circuits created in this run.
                                // schedule_item_id is copied only when that circuit is found;
                                // otherwise the observation keeps whatever the mapper set.
                                var circ = circuitList.FirstOrDefault(x => x.ExternalReference == item.circuit_external_reference);
                                if (circ != null)
                                {
                                    obs.circuit_id = circ.id;
                                    obs.schedule_item_id = item.schedule_item_id;
                                }
                                // A photo is written only when both the path and the Base64 data
                                // are present. It lands in ObsPhotoFolder under the file name
                                // taken from photo_url, overwriting any file of that name, and
                                // photo_url is rewritten to the relative ObservationPhotos form.
                                if (!string.IsNullOrEmpty(item.photo_url) && !string.IsNullOrEmpty(item.PhotoBase64))
                                {
                                    string immFile = FileManager.GetFileName(item.photo_url);
                                    byte[] imageBytes = Convert.FromBase64String(item.PhotoBase64);
                                    File.WriteAllBytes(Path.Combine(FileManager.ObsPhotoFolder, immFile), imageBytes);
                                    obs.photo_url = Path.Combine("ObservationPhotos", immFile);
                                }

                                obs.Save(true, true);
                            }
                        }

                        // Associated images are deleted for new and existing certificates alike
                        // and then rebuilt from the download.
                        if(cert.associated_images !=null)
                        {
                            foreach(var item in cert.associated_images)
                            {
                                item.Delete(true);
                            }
                        }

                        if (certificate.AssociatedImages != null)
                        {
                            foreach (var item in certificate.AssociatedImages)
                            {
                                var img = ((IMapperBase)mapper).Map<AssociatedImageDto, AssociatedImage>(item);
                                img.certificate_id = cert.id;
                                // number and note are set explicitly after mapping, so they always
                                // come from the DTO.
                                img.number = item.number;
                                img.note = item.note;
                               
                                if (!string.IsNullOrEmpty(item.photo_url) && !string.IsNullOrEmpty(item.PhotoBase64))
                                {
                                    string immFile = FileManager.GetFileName(item.photo_url);
                                    byte[] imageBytes = Convert.FromBase64String(item.PhotoBase64);
                                    File.WriteAllBytes(Path.Combine(FileManager.ObsPhotoFolder, immFile), imageBytes);
                                    img.photo_url = Path.Combine("ObservationPhotos", immFile);
                                }

                                img.Save(true, true);
                            }
                        }

                        Results += ". 12";
                        // modified is set from the server time. Saving as not sent by the app
                        // keeps the certificate marked synced and leaves modified as set.
                        cert.modified = DateTime.ParseExact(certificate.last_updated_string, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        cert.Save(false, false);
                        Results += ". 13";

                    }
                }
                LogManager.AddAction("Saving complete, committing to database");
                // A single Commit covers every certificate in the batch. A failure at any point
                // before this undoes them all.
                AppSettings.Database.Commit();
                syncResult.Status = SynnStatus.Success;
                Results += ". 14";

                LogManager.AddAction(Results);

            }
            catch (Exception ex)
            {
                // Results is logged before the rollback, so the last checkpoint reached is kept in
                // the log.
                LogManager.AddAction(Results);
                LogManager.AddAction("Rolling back transaction");
                AppSettings.Database.Rollback();
                syncResult.Status = SynnStatus.Error;
                syncResult.Errors.Add("Update certificate data failed: " + ex.Message + Environment.NewLine +  ex.StackTrace);
                LogManager.AddAction("Update certificate data failed: " + ex.Message + Environment.NewLine + ex.StackTrace );
                LogManager.AddError(ex);
            }
            
            return syncResult;
        }



        /// <summary>
        /// Applies the list of certificate updates from the server. It handles deletions, adds
        /// placeholders for unknown certificates, downloads each certificate with a prompt when
        /// there are unsent local edits, and finally confirms what was stored. Each certificate is
        /// written under its own savepoint, so a failed one is undone alone while the rest still
        /// commit.
        /// </summary>
        public static async Task<SyncResult> HandleCertUpdates(AppCertGetUpdatesDto resp)
        {
            var syncResult = new SyncResult();

            // A null or unsuccessful response returns Error at once. Nothing is deleted, no
            // transaction is opened and the caches are not cleared.
            if (resp == null || resp.Success == false)
            {
                syncResult.Status = SynnStatus.Error;
                return syncResult;
            }
            // Deletions run before BeginTransaction, so the savepoints taken later do not cover
            // them.
            if (resp.DeletedCerts != null && resp.DeletedCerts.Any())
            {
                // Only certificates with a listed reference are loaded, from every local profile.
                // The loop then looks each reference up in that list.
                var certificates = AppSettings.Database.Table<certificate>().Where(e => resp.DeletedCerts.Contains(e.ExternalReference)).ToList();
                await SyncProgress.SetText("Removing deleted certificates...");
                SyncProgress.SetTotal(certificates.Count);
                SyncProgress.SetProgressOnCurrent(0);
                SyncProgress.ShowProgressBar();
                int cur = 0;
                foreach (var delCertRef in resp.DeletedCerts)
                {
                    cur++;
                    await SyncProgress.SetText("Removing deleted certificates " + cur + "/" + certificates.Count);
                    SyncProgress.SetProgressOnCurrent(cur);
                    var cert = certificates.FirstOrDefault(x => x.ExternalReference == delCertRef);
                    if (cert != null)
                    {
                        cert.LoadDetails(false, false);
                        await cert.DeleteEverythingAsync();
                    }
                }
                certificates = null;
            }

            if (resp.Certificates != null)
            {

                AppSettings.Database.BeginTransaction();

                // The mapper is configured by InitialiseMapperConfig once and passed to every
                // UpdateCertData call in the loop below.
                var config = new MapperConfiguration(cfg => InitialiseMapperConfig(cfg));

                var mapper = config.CreateMapper();
                await SyncProgress.SetText("Analysing updated certificates");
                await SyncProgress.ShowActivityIndicator();

                foreach (var cert in resp.Certificates)
                {
                    // The lookup runs once per certificate and is scoped to the current profile.
                    var existing = AppSettings.Database.Table<certificate>().Where(e => e.LocalUserId == Globals.UserProfile.id && e.ExternalReference == cert.CertificateExternalReference).FirstOrDefault();
                    if (existing == null)
                    {
                        // A certificate the device has never stored gets a placeholder row with
                        // MissingData set and the summary fields from the list. It shows up
                        // locally before its full data arrives. UpdateCertData later treats it as
                        // new and fills it in.
                        certificate missingCert = new certificate();
                        missingCert.LocalUserId = Globals.UserProfile.id;
                        missingCert.MissingData = true;
                        // DateTime.Parse uses the current culture here, unlike the ParseExact
                        // calls elsewhere. App fixes it to en-GB, so the server's dd/MM/yyyy
                        // dates read day first whatever the device locale.
                        missingCert.LastSyncDate = DateTime.Parse(cert.CertificateLastUpdate);
                        // modified and LastSyncDate both take the server's last update time,
                        // parsed the same way.
                        missingCert.modified = DateTime.Parse(cert.CertificateLastUpdate);
                        // A null reference is stored as "" rather than null.
                        missingCert.ExternalReference = cert.CertificateExternalReference ?? "";
                        missingCert.Version = cert.Version;
                        var client = AppSettings.Database.Table<client>().Where(e => e.ExternalReference == cert.ClientExternalReference).FirstOrDefault();

                        if (client != null)
                        {
                            missingCert.client_id = client.id;
                        }

                        // "YES" is stored when the installation is the client; the upload builders
                        // compare this field case-insensitively against "YES". The installation
                        // lookup below runs only when it is not.
                        missingCert.client_is_installation = cert.InstallationIsClient ? "YES" : "";

                        if(!cert.InstallationIsClient)
                        {
                            var installation = AppSettings.Database.Table<installation>().Where(e => e.ExternalReference == cert.InstallationExternalReference).FirstOrDefault();

                            if (installation != null)
                            {
                                missingCert.installation_id = installation.id;
                            }

                        }

                        missingCert.job_no = cert.CertificateReference ?? "";

                        missingCert.type = (CertificateType)cert.CertificateType;

                        missingCert.Save(true, true);
                    }
                }

                
                // Placeholders left from earlier syncs still have MissingData set, because only a
                // successful UpdateCertData clears it. They are appended to the list so this run
                // tries their downloads again.
                var missingDataCertificates = AppSettings.Database.Table<certificate>().Where(e => e.LocalUserId == Globals.UserProfile.id && e.MissingData).ToList();

                foreach(var missingDataCert in missingDataCertificates)
                {
                    if(!resp.Certificates.Where(e => e.CertificateExternalReference == missingDataCert.ExternalReference).Any())
                    {
                        // The added entry carries only the reference, which is the only field the
                        // download loop reads.
                        resp.Certificates.Add(new CertificateDownloadDto { CertificateExternalReference = missingDataCert.ExternalReference });
                    }
                }

                await SyncProgress.SetText("Downloading certificate data...");
                SyncProgress.SetTotal(resp.Certificates.Count);
                SyncProgress.SetProgressOnCurrent(0);
                SyncProgress.ShowProgressBar();
                SyncProgress.ShowCancel();
                int cur = 0;
                // Collects the references that will be reported to the server: successful
                // downloads and certificates the user chose to keep.
                List<string> downloadedConfirmations = new List<string>();
                foreach (var cert in resp.Certificates)
                {
                    cur++;
                    await SyncProgress.SetText("Downloading certificate data " + cur + "/" + resp.Certificates.Count);
                    SyncProgress.SetProgressOnCurrent(cur);
                    var existingCert = AppSettings.Database.Table<certificate>().Where(e => e.LocalUserId == Globals.UserProfile.id && e.ExternalReference == cert.CertificateExternalReference).FirstOrDefault();
                    // A local certificate with unsent edits, other than a placeholder, makes the
                    // user choose. "Cancel Sync" stops the loop. "Keep Local Data" skips the
                    // download but still confirms the certificate. Any other answer goes on to
                    // replace the local data.
                    if (existingCert != null && !existingCert.IsSynced && !existingCert.MissingData)
                    {
                        string act = await SyncProgress.DisplayAction("Certificate Ref " +existingCert.job_no+ " has been modified on this device but an update is pending from the cloud. Do you want to replace the data on this device with the data from the cloud?");

                        if(act == "Cancel Sync")
                        {
                            syncResult.Status = SynnStatus.Canceled;
                            break;
                        }
                        else if (act == "Keep Local Data")
                        {
                            downloadedConfirmations.Add(cert.CertificateExternalReference ?? "");
                            continue;
                        }

                    }

                  

                    // Each certificate's full data is fetched separately, using its external
                    // reference.
                    var res = await DataService.DownloadCertData(cert.CertificateExternalReference ?? "");
                    if (res != null && res.status == WSResultStatus.OK)
                    {
                        AppCertGetResponseDto d = (AppCertGetResponseDto)res.data;
                        // An OK result with no Certificate in it is neither confirmed nor flagged,
                        // so it stays pending.
                        if (d != null && d.Certificate != null)
                        {
                            // The certificate is added to the confirmations only if the update
                            // succeeded. Failures are logged inside UpdateCertData, rolled back to
                            // the savepoint, so the certificate keeps its rows, and are retried
                            // because they stay unconfirmed.
                            var savepoint = AppSettings.Database.SaveTransactionPoint();
                            var certDownloadSuccess = await UpdateCertData(d.Certificate, mapper, existingCert);
                            if (certDownloadSuccess)
                            {
                                downloadedConfirmations.Add(cert.CertificateExternalReference ?? "");
                            }
                            else
                            {
                                AppSettings.Database.RollbackTo(savepoint);
                            }
                        }
                    }
                    else if (existingCert != null)
                    {
                        // A failed download marks the existing row with SyncError and, when the
                        // result carries data, stores that text as the message. The certificate is
                        // not confirmed, so it stays pending.
                        existingCert.SyncError = true;
                        if (res != null && res.data != null)
                        {
                            existingCert.SyncErrorMessage = res.data.ToString();
                        }

                        existingCert.Save(true, true);
                    }
                    // The cancel flag is checked once per certificate, after that certificate has
                    // been handled. It is reset here so the next sync does not start cancelled.
                    if (SyncProgress.CancelSyncClicked)
                    {
                        SyncProgress.CancelSyncClicked = false;
                        syncResult.Status = SynnStatus.Canceled;
                        break;
                    }
                }
                SyncProgress.HideCancel();
                await SyncProgress.ShowActivityIndicator();
                await SyncProgress.SetText("Marking certificates as downloaded...");
                // Confirmations are sent after a cancel too, so certificates finished before it
                // are still reported. The response is not inspected.
                if (downloadedConfirmations.Count > 0)
                {
                    var confirmRes = await DataService.ConfirmCertData(downloadedConfirmations);
                }
                await SyncProgress.SetText("Marking certificates as downloaded...Complete");
                // Status is Success unless the loop was cancelled, even when some downloads
                // failed; those are visible only through their SyncError flags.
                if (syncResult.Status != SynnStatus.Canceled)
                {
                    syncResult.Status = SynnStatus.Success;
                }




            }

            // Commit ends the transaction begun before the loop. FinishSync then drops the tables
            // cached by UpdateCertData, so the next sync reads them fresh.
            AppSettings.Database.Commit();
            FinishSync();


            return syncResult;
        }

        /// <summary>
        /// The certificate mappings used when downloading certificates: the reverse maps read the
        /// "dd/MM/yyyy HH:mm:ss" date strings of the DTOs with the invariant culture.
        /// </summary>
        public static void InitialiseMapperConfig(IMapperConfigurationExpression cfg)
        {
            cfg.CreateMap<certificate, CertificateDto>().ReverseMap();
            // ParseExact throws on a null or empty date string, so a Details DTO must carry both
            // dates in this format. UpdateCertData catches the exception and returns false.
            cfg.CreateMap<certificate_details, CertificateDetailsDto>()
                .ReverseMap()
                .ForMember(e => e.schedule_date, opt => opt.MapFrom(src => DateTime.ParseExact(src.schedule_date, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)))
                .ForMember(e => e.inspection_date, opt => opt.MapFrom(src => DateTime.ParseExact(src.inspection_date, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)));
            // Minor works need completed and next_inspection in the same form.
            cfg.CreateMap<minor_works, MinorWorksDto>()
                .ReverseMap()
                .ForMember(e => e.completed, opt => opt.MapFrom(src => DateTime.ParseExact(src.completed, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)))
                .ForMember(e => e.next_inspection, opt => opt.MapFrom(src => DateTime.ParseExact(src.next_inspection, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)));
            cfg.CreateMap<supply, SupplyDto>().ReverseMap();
            // Boards need signed_date in the same "dd/MM/yyyy HH:mm:ss" form.
            cfg.CreateMap<board, BoardDto>().ReverseMap().ForMember(e => e.signed_date, opt => opt.MapFrom(src => DateTime.ParseExact(src.signed_date, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)));
            cfg.CreateMap<observation, ObservationDto>().ReverseMap();
            cfg.CreateMap<circuit, CircuitDto>().ReverseMap();
            cfg.CreateMap<AssociatedImage, AssociatedImageDto>().ReverseMap();
            // Deviations are mapped here too, although UpdateCertData builds deviation rows field
            // by field.
            cfg.CreateMap<EmergencyLightingDeviation, EmergencyLightingDeviationsDto>().ReverseMap();
        }

        /// <summary>
        /// Drops the four cached tables. Call it once a run of UpdateCertData or GetCertificateData
        /// calls is finished; otherwise the next run resolves references against lists loaded
        /// earlier.
        /// </summary>
        public static void FinishSync()
        {
            allClients = null;
            allInstallations = null;
            allContractors = null;
            allEngineers = null;
        }

        /// <summary>
        /// Writes one downloaded certificate into the local database and returns true, or logs the
        /// exception and returns false. It does no transaction handling; the caller's savepoint
        /// covers its writes. An existing certificate is updated in place with its child rows
        /// replaced. A missing certificate or a MissingData placeholder goes through Create as new.
        /// Clients, installations, contractors and engineers are resolved against the cached lists.
        /// </summary>
        public static async Task<bool> UpdateCertData(CertificateDto certificate, IMapper mapper, certificate existingCert)
        {
            try
            {
                // Each cache is filled here if empty and kept across calls. Records added locally
                // during a sync are not found until FinishSync clears the caches.
                if (allClients == null)
                {
                    allClients = client.GetClients();
                }
                if (allInstallations == null)
                {
                    allInstallations = installation.GetInstallations();
                }
                if (allContractors == null)
                {
                    allContractors = contractor.GetContractors();
                }
                if (allEngineers == null)
                {
                    allEngineers = engineer.GetEngineers();
                }
                var cert = new certificate();
                cert.type = (CertificateType)certificate.type;
                cert.Version = certificate.Version;
                bool isNew = false;
                // When a row exists, that object becomes cert, so a placeholder is what Create
                // runs on below. The type and Version set just above do not reach it; a
                // placeholder already holds both from HandleCertUpdates.
                if (existingCert != null)
                {
                    cert = existingCert;
                }
                
                // A placeholder takes the new-certificate branch. It goes through the auto-number
                // step and gets the server's reference and status.
                if (existingCert != null && !existingCert.MissingData)
                {
                    cert.LoadDetails(false, false);
                }
                else
                {
                    Utility.IncreaseAutoCertNumbersIfRequired();
                    cert.ExternalReference = certificate.ExternalReference;
                    await cert.Create();
                    cert.LoadDetails(false, false);
                    cert.status = (CertificateStatus)certificate.status;
                    isNew = true;

                }
                cert.LocalUserId = Globals.UserProfile.id;

                // For a new certificate, boards loaded after Create are removed when the download
                // brings its own.
                if (isNew)
                {
                    if (certificate.Boards != null && certificate.Boards.Any())
                    {
                        foreach (var board in cert.boards)
                        {
                            board.Delete(true);
                        }
                    }
                }

                cert.job_no = certificate.job_no;
                cert.master_no = certificate.master_no;
                cert.client_is_installation = certificate.client_is_installation ?? "";
                // Dates are skipped when empty or equal to the DateTime.MinValue text, so an
                // existing value survives an empty one from the server. A date in any other form
                // throws, and the method returns false.
                if (!string.IsNullOrEmpty(certificate.design1_date) && certificate.design1_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                {
                    cert.design1_date = (DateTime.ParseExact(certificate.design1_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
                if (!string.IsNullOrEmpty(certificate.design2_date) && certificate.design2_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                {
                    cert.design2_date = (DateTime.ParseExact(certificate.design2_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
                if (!string.IsNullOrEmpty(certificate.construction_date) && certificate.construction_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                {
                    cert.construction_date = (DateTime.ParseExact(certificate.construction_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
                // construction2_date and the two verification dates follow the same skip rule.
                if (!string.IsNullOrEmpty(certificate.construction2_date) && certificate.construction2_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                {
                    cert.construction2_date = (DateTime.ParseExact(certificate.construction2_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
                if (!string.IsNullOrEmpty(certificate.inspection1_date) && certificate.inspection1_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                {
                    cert.inspection1_date = (DateTime.ParseExact(certificate.inspection1_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
                if (!string.IsNullOrEmpty(certificate.inspection2_date) && certificate.inspection2_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                {
                    cert.inspection2_date = (DateTime.ParseExact(certificate.inspection2_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
                if (!string.IsNullOrEmpty(certificate.verification1_date) && certificate.verification1_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                {
                    cert.verification1_date = (DateTime.ParseExact(certificate.verification1_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
                if (!string.IsNullOrEmpty(certificate.verification2_date) && certificate.verification2_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                {
                    cert.verification2_date = (DateTime.ParseExact(certificate.verification2_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
                if (!string.IsNullOrEmpty(certificate.validate_date) && certificate.validate_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                {
                    cert.validate_date = (DateTime.ParseExact(certificate.validate_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
                cert.validate_pass = certificate.validate_pass;
                cert.validate_message = certificate.validate_message;
                cert.validate_failed_page = certificate.validate_failed_page;
                cert.design_departures = certificate.design_departures;
                cert.design_exceptions = certificate.design_exceptions;
                cert.construction_departures = certificate.construction_departures;
                cert.construction_exceptions = certificate.construction_exceptions;
                cert.inspection_departures = certificate.inspection_departures;
                cert.inspection_exceptions = certificate.inspection_exceptions;
                cert.ClientIsInstallation = certificate.client_is_installation;
                cert.amended_to_month = certificate.amended_to_month;
                cert.amended_to_year = certificate.amended_to_year;
                if (!string.IsNullOrEmpty(certificate.next_due_date) && certificate.next_due_date != "01/01/0001 00:00:00") //01/01/0001 00:00:00
                {
                    cert.next_due_date = (DateTime.ParseExact(certificate.next_due_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
                cert.IsReassigned = certificate.IsReassigned;
                // HasBeenClaimed is always cleared; the copy flags come from the server.
                cert.HasBeenClaimed = false;
                cert.HasBeenCopied = certificate.HasBeenCopied;
                cert.HasBeenCopyByName = certificate.HasBeenCopiedByName;
                // Existing child rows are removed before the downloaded ones are inserted,
                // including emergency lighting results and deviations.
                if (!isNew)
                {
                    if (cert.certificate_details != null)
                    {
                        cert.certificate_details.Delete(true);
                    }

                    if (cert.minor_works != null)
                    {
                        cert.minor_works.Delete(true);
                    }

                    if (cert.observations != null)
                    {

                        await cert.DeleteObservationsAsync();

                    }

                    if (cert.main_supply != null)
                    {
                        cert.main_supply.Delete(true);
                    }

                    if (cert.additional_supplies != null)
                    {
                        foreach (var supp in cert.additional_supplies)
                        {
                            supp.Delete(true);
                        }
                    }

                    if (cert.boards != null)
                    {
                        foreach (var board in cert.boards)
                        {
                            if (board.circuits != null)
                            {
                                foreach (var circuit in board.circuits)
                                {
                                    circuit.Delete(true);
                                }
                            }
                            board.Delete(true);
                        }
                    }

                    if (cert.schedules != null)
                    {
                        foreach (var schedule in cert.schedules)
                        {
                            if (schedule.result != null)
                            {
                                schedule.result.Delete(true);
                                // The deleted result stays attached with id 0. The schedule loop
                                // below saves it again when the download has a result for the
                                // item.
                                schedule.result.id = 0;
                            }
                        }
                    }

                    if(cert.EmergencyLightingSchedule != null)
                    {
                        foreach (var item in cert.EmergencyLightingSchedule)
                        {
                            if (item.result != null)
                            {
                                item.result.Delete(true);
                                // As with schedule results, the deleted object stays attached with
                                // id 0. The emergency lighting loop below matches on its
                                // EmergencyLightingScheduleId and saves it again when the download
                                // has an outcome for it.
                                item.result.id = 0;
                            }
                        }
                    }

                    if(cert.deviations != null)
                    {
                        foreach (var deviation in cert.deviations)
                        {
                            deviation.Delete(true);
                            // Deviation rows are removed here and rebuilt from the download
                            // further down.
                            deviation.id = 0;
                        }
                    }
                }

                var Details = new certificate_details();
                if (certificate.Details != null)
                {
                    Details = ((IMapperBase)mapper).Map<CertificateDetailsDto, certificate_details>(certificate.Details);
                    // schedule_engineer_id is 0 when no cached engineer has the reference.
                    Details.schedule_engineer_id = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.Details.schedule_engineer_external_reference) == null ? 0 : allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.Details.schedule_engineer_external_reference).id;
                    Details.Save(false, true);
                    cert.certificate_details_id = Details.id;
                }


                if (certificate.MinorWorks != null)
                {
                    var MW = ((IMapperBase)mapper).Map<MinorWorksDto, minor_works>(certificate.MinorWorks);

                    MW.Save(false, true);
                    // The certificate points at the newly saved minor works row.
                    cert.minor_works_id = MW.id;
                }

                if (certificate.MainSupply != null)
                {
                    var Main = ((IMapperBase)mapper).Map<SupplyDto, supply>(certificate.MainSupply);

                    Main.Save(false, true);
                    cert.main_supply_id = Main.id;
                }

                if (certificate.AdditionalSupplies != null && certificate.AdditionalSupplies.Any())
                {
                    foreach (var ad in certificate.AdditionalSupplies)
                    {
                        var Addit = ((IMapperBase)mapper).Map<SupplyDto, supply>(ad);
                        // Additional supplies point back through certificate_id.
                        Addit.certificate_id = cert.id;
                        Addit.Save(false, true);
                    }
                }

                //Boards
                var brdList = new List<board>();
                var circuitList = new List<circuit>();
                // The first pass saves every board and circuit so each circuit has an id. The
                // second pass sets supply_from, which can name a circuit on a board listed later.
                if (certificate.Boards != null)
                {
                    foreach (var board in certificate.Boards)
                    {
                        var brd = ((IMapperBase)mapper).Map<BoardDto, board>(board);
                        brd.certificate_id = cert.id;
                        if (!string.IsNullOrEmpty(board.engineer_external_reference) && allEngineers.FirstOrDefault(x => x.ExternalReference == board.engineer_external_reference) != null)
                        {
                            brd.engineer_id = allEngineers.FirstOrDefault(x => x.ExternalReference == board.engineer_external_reference).id;
                        }

                        brd.Save(false, true);
                        brdList.Add(brd);

                        if (board.Circuits != null)
                        {
                            foreach (var circuit in board.Circuits)
                            {
                                var circ = ((IMapperBase)mapper).Map<CircuitDto, circuit>(circuit);
                                circ.board_id = brd.id;
                                circ.Save(false, true);
                                circuitList.Add(circ);
                            }
                        }

                    }

                    foreach (var board in certificate.Boards.Where(x => !string.IsNullOrEmpty(x.supply_from_circuit_external_reference)))
                    {
                        // Boards are found again by the ExternalReference the mapper copied from
                        // the DTO.
                        var updateBoard = brdList.FirstOrDefault(x => x.ExternalReference == board.ExternalReference);
                        if (updateBoard != null)
                        {
                            var supplyFrom = circuitList.FirstOrDefault(x => x.ExternalReference == board.supply_from_circuit_external_reference);
                            if (supplyFrom != null)
                            {
                                updateBoard.supply_from = supplyFrom.id;
                                updateBoard.Save(false, true);
                            }
                        }
                    }

                }


                // A link changes only when a cached row with a non-empty matching reference
                // exists. Otherwise an existing certificate keeps its previous id.
                var contr = allClients.FirstOrDefault(x => x.ExternalReference == certificate.client_external_reference);
                if (contr != null && !string.IsNullOrEmpty(contr.ExternalReference))
                {
                    cert.client_id = contr.id;
                }
                var parentInst = allInstallations.FirstOrDefault(x => x.ExternalReference == certificate.installation_external_reference);
                if (parentInst != null && !string.IsNullOrEmpty(parentInst.ExternalReference))
                {
                    cert.installation_id = parentInst.id;
                }
                var conDesign1 = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_design1_external_reference);
                if (conDesign1 != null && !string.IsNullOrEmpty(conDesign1.ExternalReference))
                {
                    cert.con_design1_id = conDesign1.id;
                }
                var conDesign2 = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_design2_external_reference);
                if (conDesign2 != null && !string.IsNullOrEmpty(conDesign2.ExternalReference))
                {
                    cert.con_design2_id = conDesign2.id;
                }
                var conConstruction = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_construction_external_reference);
                if (conConstruction != null && !string.IsNullOrEmpty(conConstruction.ExternalReference))
                {
                    cert.con_construction_id = conConstruction.id;
                }
                var conInpsection = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_inspection_external_reference);
                if (conInpsection != null && !string.IsNullOrEmpty(conInpsection.ExternalReference))
                {
                    cert.con_inspection_id = conInpsection.id;
                }
                // The verification contractor, eng_con2 and the verification engineers are
                // resolved the same way.
                var conVerification = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_verification_external_reference);
                if (conVerification != null && !string.IsNullOrEmpty(conVerification.ExternalReference))
                {
                    cert.con_verification_id = conVerification.id;
                }

                var engDesign1 = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_design1_external_reference);
                if (engDesign1 != null && !string.IsNullOrEmpty(engDesign1.ExternalReference))
                {
                    cert.eng_design1_id = engDesign1.id;
                }
                var engDesign2 = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_design2_external_reference);
                if (engDesign2 != null && !string.IsNullOrEmpty(engDesign2.ExternalReference))
                {
                    cert.eng_design2_id = engDesign2.id;
                }
                var engCon = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_con_external_reference);
                if (engCon != null && !string.IsNullOrEmpty(engCon.ExternalReference))
                {
                    cert.eng_con_id = engCon.id;
                }
                var engCon2 = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_con2_external_reference);
                if (engCon2 != null && !string.IsNullOrEmpty(engCon2.ExternalReference))
                {
                    cert.eng_con2_id = engCon2.id;
                }
                var engInspection1 = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_inspection1_reference);
                if (engInspection1 != null && !string.IsNullOrEmpty(engInspection1.ExternalReference))
                {
                    cert.eng_inspection1_id = engInspection1.id;
                }
                var engInspection2 = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_inspection2_external_reference);
                if (engInspection2 != null && !string.IsNullOrEmpty(engInspection2.ExternalReference))
                {
                    cert.eng_inspection2_id = engInspection2.id;
                }
                var engVerification1 = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_verification1_external_reference);
                if (engVerification1 != null && !string.IsNullOrEmpty(engVerification1.ExternalReference))
                {
                    cert.eng_verification1_id = engVerification1.id;
                }
                var engVerification2 = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_verification2_external_reference);
                if (engVerification2 != null && !string.IsNullOrEmpty(engVerification2.ExternalReference))
                {
                    cert.eng_verification2_id = engVerification2.id;
                }

                //SCHEDULE RESULTS
                if (cert.schedules != null)
                {
                    foreach (var item in cert.schedules)
                    {
                        // Matching is by local schedule item id. ScheduleResults must be non-null
                        // whenever the certificate has schedules, or FirstOrDefault throws and the
                        // method returns false.
                        var resultDto = certificate.ScheduleResults.FirstOrDefault(x => x.schedule_item_id == item.id);
                        if (resultDto != null)
                        {
                            if (item.result == null)
                            {
                                item.result = new schedule_result
                                {
                                    schedule_item_id = item.id,
                                    comment = resultDto.comment,
                                    result = (ScheduleResult)resultDto.scheduleresult,
                                    certificate_id = cert.id
                                };
                            }
                            else
                            {
                                item.result.result = (ScheduleResult)resultDto.scheduleresult;
                                item.result.comment = resultDto.comment;
                            }
                            item.result.Save(true, true);
                        }
                    }

                }

                if (cert.EmergencyLightingSchedule != null)
                {
                    foreach (var item in cert.EmergencyLightingSchedule)
                    {
                        // The match key is item.id when the item has no result, and the kept
                        // result's EmergencyLightingScheduleId otherwise.
                        // EmergencyLightingSchedules must be non-null whenever the certificate has
                        // emergency lighting items.
                        var resultDto = certificate.EmergencyLightingSchedules.FirstOrDefault(x => x.EmergencyLightingScheduleId == (item.result == null ? item.id : item.result.EmergencyLightingScheduleId));
                        if (resultDto != null)
                        {
                            if (item.result == null)
                            {
                                // A new result copies the item's ExternalReference and deviation
                                // type and points at the certificate by local id.
                                item.result = new EmergencyLightingScheduleResult
                                {
                                    EmergencyLightingScheduleId = item.id,
                                    ExternalReference = item.ExternalReference,
                                    Outcome = resultDto.Outcome,
                                    Type = item.EmergencyLightingDeviationType,
                                    CertificateId = cert.id
                                };
                            }
                            else
                            {
                                item.result.Outcome = resultDto.Outcome;
                            }
                            item.result.Save(true, true);
                        }
                    }

                }

                //Observations
                if (certificate.Observations != null)
                {
                    foreach (var item in certificate.Observations)
                    {
                        // Observations are inserted as new rows, linked to circuits created in
                        // this call by circuit reference.
                        var obs = ((IMapperBase)mapper).Map<ObservationDto, observation>(item);
                        obs.certificate_id = cert.id;
                        obs.result = (ScheduleResult)item.ScheduleResult;
                        var circ = circuitList.FirstOrDefault(x => x.ExternalReference == item.circuit_external_reference);
                        if (circ != null)
                        {
                            obs.circuit_id = circ.id;
                            obs.schedule_item_id = item.schedule_item_id;
                        }
                        // A photo is written to ObsPhotoFolder only when both the path and the
                        // Base64 data are present, and photo_url becomes the relative
                        // ObservationPhotos form.
                        if (!string.IsNullOrEmpty(item.photo_url) && !string.IsNullOrEmpty(item.PhotoBase64))
                        {
                            string immFile = FileManager.GetFileName(item.photo_url);
                            byte[] imageBytes = Convert.FromBase64String(item.PhotoBase64);
                            File.WriteAllBytes(Path.Combine(FileManager.ObsPhotoFolder, immFile), imageBytes);
                            obs.photo_url = Path.Combine("ObservationPhotos", immFile);
                        }

                        obs.Save(true, true);
                    }
                }

                if(certificate.EmergencyLightingDeviations != null)
                {
                    foreach(var item in certificate.EmergencyLightingDeviations)
                    {
                        // Deviations are built field by field. EmergencyLightingScheduleResultId
                        // is copied as sent, not translated to a local result id, and Type is cast
                        // from its integer value.
                        var dev = new EmergencyLightingDeviation
                        {
                            CertificateId = cert.id,
                            ClauseNumber = item.ClauseNumber,
                            EmergencyLightingScheduleResultId = item.EmergencyLightingScheduleResultId,
                            ExternalReference = item.ExternalReference,
                            Type = (IxsaNia.Enums.EmergencyLightingScheduleType)item.Type,
                            Details = item.Details
                        };
                        dev.Save(true, true);
                    }
                }

                // Associated images are always deleted and rebuilt, for new and existing
                // certificates alike.
                if (cert.associated_images != null)
                {
                    foreach (var item in cert.associated_images)
                    {
                        item.Delete(true);
                    }
                }

                if (certificate.AssociatedImages != null)
                {
                    foreach (var item in certificate.AssociatedImages)
                    {
                        var img = ((IMapperBase)mapper).Map<AssociatedImageDto, AssociatedImage>(item);
                        img.certificate_id = cert.id;
                        img.number = item.number;
                        img.note = item.note;

                        if (!string.IsNullOrEmpty(item.photo_url) && !string.IsNullOrEmpty(item.PhotoBase64))
                        {
                            string immFile = FileManager.GetFileName(item.photo_url);
                            byte[] imageBytes = Convert.FromBase64String(item.PhotoBase64);
                            File.WriteAllBytes(Path.Combine(FileManager.ObsPhotoFolder, immFile), imageBytes);
                            img.photo_url = Path.Combine("ObservationPhotos", immFile);
                        }

                        img.Save(true, true);
                    }
                }

                // Clearing MissingData marks a placeholder as fully downloaded, so
                // HandleCertUpdates stops queuing it again. SyncError and its message are cleared
                // as well.
                cert.MissingData = false;
                cert.SyncError = false;
                cert.SyncErrorMessage = "";
                // LastSyncDate comes from last_updated_string. ParseExact throws if it is missing
                // or in another format, and the catch then returns false.
                cert.LastSyncDate = DateTime.ParseExact(certificate.last_updated_string, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                cert.Save(false, false);
                return true;

            }
            catch (Exception ex)
            {
                // Returning false lets HandleCertUpdates roll back to its savepoint and leave the
                // certificate unconfirmed.
                LogManager.AddError(ex);
                return false;
            }


        }



        /// <summary>
        /// Builds the certificate upload from at most AppSettings.MaxCertSendLimit unsent
        /// certificates of the current profile. Each one becomes a CertificateDto with its children
        /// and images. A certificate that fails is left out and flagged with SyncError and a
        /// message holding the step trail. An exception outside that per-certificate handling rolls
        /// back and returns null.
        /// </summary>
        public static async Task<PostCertsDto> GetCertDataPost(DateTime SinceDate)
        {
            string md = Microsoft.Maui.Storage.FileSystem.AppDataDirectory;
            

            try
            {
                // The payload's SinceDate is read from the last_cert_synced setting. The SinceDate
                // parameter only decides whether references are backfilled below.
                PostCertsDto sendingData = new PostCertsDto
                {
                    SinceDate = AppSettings.GetSetting("last_cert_synced"),
                    access_key = AppSettings.GetSetting("access_key"),
                    Certificates = new List<CertificateDto>()
                };
                
                // These tables are loaded whole once and reused as lookups for every certificate
                // in the loop.
                var certificates = AppSettings.Database.Table<certificate>().ToList();
                var installations = AppSettings.Database.Table<installation>().ToList();
                var circuits = AppSettings.Database.Table<circuit>().ToList();
                var schedule_results = AppSettings.Database.Table<schedule_result>().ToList();
                // For a first full upload, circuits and schedule results without external
                // references get them and are saved, so the circuits loaded with each
                // certificate below carry them and the next run sends the same GUIDs.
                if (SinceDate == DateTime.MinValue)
                {
                    foreach (var cir in circuits.Where(x => string.IsNullOrEmpty(x.ExternalReference)))
                    {
                        cir.ExternalReference = Guid.NewGuid().ToString();
                        cir.Save(false, true);
                    }

                    foreach (var sch in schedule_results.Where(x => string.IsNullOrEmpty(x.ExternalReference)))
                    {
                        sch.ExternalReference = Guid.NewGuid().ToString();
                        sch.Save(false, true);
                    }
                }
                // The transaction starts after the GUID backfill, so those saves are not inside
                // it.
                AppSettings.Database.BeginTransaction();


                // Take caps one upload at MaxCertSendLimit certificates; any beyond the cap stay
                // unsynced for a later call.
                foreach (var certificate in certificates.Where(x => x.LocalUserId == Globals.UserProfile.id && !x.IsSynced).Take(AppSettings.MaxCertSendLimit).ToList())
                {
                    // step records how far the conversion got. It is appended to SyncErrorMessage
                    // if this certificate fails.
                    string step = "";
                    try
                    {
                        certificate.LoadDetails(false, true);
                        step += "Loaded details.";
                        if (string.IsNullOrEmpty(certificate.ExternalReference))
                        {
                            certificate.ExternalReference = Guid.NewGuid().ToString();
                            // Saving as not sent by the app stores the new reference without
                            // counting it as a local edit.
                            certificate.Save(false, true);
                        }
                        var cd = new CertificateDto(certificate);

                        step += " Casted to DTO.";
                        // A certificate needs a client, and also an installation unless
                        // client_is_installation is "YES" in any letter case. Throwing here skips
                        // only this certificate. A null client_is_installation also throws, from
                        // ToUpper, and is caught the same way.
                        if(certificate.client == null || certificate.client_id == 0)
                        {
                            step += "No client selected. Please open up the certificate and select a client.";
                            throw new Exception("No client selected. Please open up the certificate and select a client.");
                        }
                        if(certificate.client_is_installation.ToUpper() != "YES") {
                            if (certificate.installation == null || certificate.installation_id == 0)
                            {
                                step += "No installation selected. Please open up the certificate and select an installation or tick As Client.";
                                throw new Exception("No installation selected. Please open up the certificate and select an installation or tick As Client.");
                            }
                        }
                        // Each child row without an ExternalReference gets a GUID and is saved
                        // before conversion. The same child then keeps the same reference on later
                        // uploads.
                        if (certificate.certificate_details != null)
                        {
                            //make save just to ensure it has a ref
                            var dets = certificate.certificate_details;
                            if (string.IsNullOrEmpty(dets.ExternalReference))
                            {
                                dets.ExternalReference = Guid.NewGuid().ToString();
                                dets.Save(false, true);
                            }
                            cd.Details = new CertificateDetailsDto(dets);
                            step += " Details Casted.";
                        }
                        else
                        {
                            step += " Details null.";
                        }

                        if (certificate.main_supply != null)
                        {
                            if(string.IsNullOrEmpty( certificate.main_supply.ExternalReference))
                            {
                                certificate.main_supply.ExternalReference = Guid.NewGuid().ToString();
                                certificate.main_supply.Save(false, true);
                            }
                            var s = certificate.main_supply;
                            cd.MainSupply = new SupplyDto(s);
                            step += " Main supply casted.";
                        } else
                        {
                            step += " main supply null.";
                        }

                        if (certificate.additional_supplies != null && certificate.additional_supplies.Any())
                        {
                            cd.AdditionalSupplies = new List<SupplyDto>();
                            foreach (var sup in certificate.additional_supplies)
                            {
                                if (string.IsNullOrEmpty(sup.ExternalReference))
                                {
                                    sup.ExternalReference = Guid.NewGuid().ToString();
                                    sup.Save(false, true);
                                }
                                cd.AdditionalSupplies.Add(new SupplyDto(sup));
                                step += " casted a AS. ";
                            }
                        } else
                        {
                            step += " no AS.";
                        }

                        if (certificate.minor_works != null)
                        {
                            var w = certificate.minor_works;
                            if (string.IsNullOrEmpty(w.ExternalReference))
                            {
                                w.ExternalReference = Guid.NewGuid().ToString();
                                w.Save(false, true);
                            }
                            cd.MinorWorks = new MinorWorksDto(w);
                            step += " MW casted. ";
                        }
                        else
                        {
                            step += " not MW.";
                        }

                        //Boards, no need to do users circuits only
                        if (certificate.boards != null && certificate.boards.Any())
                        {
                            step += " casting boards. ";
                            cd.Boards = new List<BoardDto>();
                            foreach (var item in certificate.boards)
                            {
                                var brd = new BoardDto(item);
                                // A board GUID is set on the DTO only. Its circuits receive the
                                // same value through CircuitDto, so within this payload they point
                                // at their board.
                                if (string.IsNullOrEmpty(brd.ExternalReference))
                                {
                                    brd.ExternalReference = Guid.NewGuid().ToString();
                                }

                                // installation_external_reference is null when the board's
                                // installation_id is 0 or unknown. supply_from is translated back
                                // to the supplying circuit's ExternalReference, which is null when
                                // no circuit matches.
                                brd.installation_external_reference = installations.FirstOrDefault(x => x.id != 0 && x.id == item.installation_id)?.ExternalReference;
                                brd.supply_from_circuit_external_reference = circuits.FirstOrDefault(x => x.id == item.supply_from)?.ExternalReference;
                                brd.certificate_external_reference = certificate.ExternalReference;
                                step += " Board casted. ";
                                if (item.circuits != null && item.circuits.Any())
                                {
                                    brd.Circuits = new List<CircuitDto>();
                                    foreach (var c in item.circuits)
                                    {
                                        brd.Circuits.Add(new CircuitDto(c, brd.ExternalReference));
                                    }
                                }
                                step += " Circuits casted. ";
                                cd.Boards.Add(brd);
                            }
                        } else
                        {
                            step += "No boards. ";
                        }

                        //Same with Obs
                        if (certificate.observations != null && certificate.observations.Any())
                        {
                            cd.Observations = new List<ObservationDto>();
                            foreach (var obs in certificate.observations)
                            {
                                step += " casting obs. ";
                                if(string.IsNullOrEmpty(obs.ExternalReference))
                                {
                                    obs.ExternalReference = Guid.NewGuid().ToString();
                                }
                                string imgBase64 = "";
                                // The photo is read from ObsPhotoFolder by file name. A missing
                                // file throws from File.ReadAllBytes and fails the whole
                                // certificate. An empty photo_url sends an empty string.
                                if (!string.IsNullOrEmpty(obs.photo_url))
                                {
                                    string immFile = FileManager.GetFileName(obs.photo_url);
                                    string ImgPath = Path.Combine(FileManager.ObsPhotoFolder, immFile);
                                    imgBase64 = GetImageBase64Async(ImgPath);
                                }
                                // The local circuit_id is sent as the circuit's ExternalReference,
                                // which UpdateCertData uses to link the observation again on
                                // download.
                                cd.Observations.Add(new ObservationDto
                                {
                                    ExternalReference = obs.ExternalReference,
                                    comment = obs.comment,
                                    circuit_external_reference = circuits.FirstOrDefault(x => x.id == obs.circuit_id)?.ExternalReference,
                                    schedule_item_id = obs.schedule_item_id,
                                    number = obs.number,
                                    photo_url = obs.photo_url ,
                                    ScheduleResult = (int)obs.result,
                                    PhotoBase64 = imgBase64
                                });
                                step = step + " obs (" + obs.number + ") casted. ";
                            }
                        } else
                        {
                            step += " no obs. ";
                        }

                        if (certificate.associated_images != null && certificate.associated_images.Any())
                        {
                            cd.AssociatedImages = new List<AssociatedImageDto>();
                            foreach (var obs in certificate.associated_images)
                            {
                                step += " casting asst imgs. ";
                                if (string.IsNullOrEmpty(obs.ExternalReference))
                                {
                                    obs.ExternalReference = Guid.NewGuid().ToString();
                                }
                                string imgBase64 = "";
                                // Associated images are read the same way, and a missing file also
                                // fails the certificate.
                                if (!string.IsNullOrEmpty(obs.photo_url))
                                {
                                    string immFile = FileManager.GetFileName(obs.photo_url);
                                    string ImgPath = Path.Combine(FileManager.ObsPhotoFolder, immFile);
                                    imgBase64 = GetImageBase64Async(ImgPath);
                                }
                                cd.AssociatedImages.Add(new AssociatedImageDto
                                {
                                    external_reference = obs.ExternalReference,
                                    note = obs.note,
                                    certificate_external_reference = certificate.ExternalReference,
                                    number = obs.number,
                                    photo_url = obs.photo_url,
                                    PhotoBase64 = imgBase64
                                });
                                step = step + " obs (" + obs.number + ") casted. ";
                            }
                        }
                        else
                        {
                            step += " no obs. ";
                        }

                        //inspection results
                        if (certificate.schedules != null && certificate.schedules.Any())
                        {
                            step += " casting schedules. ";
                            cd.ScheduleResults = new List<ScheduleResultDto>();

                            // Schedule results come from the table loaded at the start, filtered
                            // to this certificate. They are sent only when the certificate has
                            // schedules, with local ids alongside the references.
                            foreach (var res in schedule_results.Where(x => x.certificate_id == certificate.id))
                            {
                                cd.ScheduleResults.Add(new ScheduleResultDto
                                {
                                    comment = res.comment,
                                    schedule_item_id = res.schedule_item_id,
                                    ExternalReference = res.ExternalReference,
                                    scheduleresult = (int)res.result,
                                    id = res.id,
                                    certificate_id = certificate.id
                                });
                            }

                            step += " scheudles casted. ";
                        }
                        else
                        {
                            step += " no schedules. ";
                        }

                        sendingData.Certificates.Add(cd);
                        step += " certificate added";
                        // A successful conversion clears any earlier sync error. The row is saved
                        // inside the transaction; IsSynced is not changed here.
                        certificate.SyncError = false;
                        certificate.SyncErrorMessage = "";
                        certificate.Save(true, true);
                       
                    }
                    catch(Exception ex)
                    {
                        LogManager.AddError(ex);
                        certificate.SyncError = true;
                        certificate.SyncErrorMessage = "Certificate " + certificate.ExternalReference + " failed to sync." + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine + step;
                        certificate.Save(true, true);
                    }
                   

                }

                // The commit covers the references and error flags saved for each certificate. The
                // payload is returned for the caller to send.
                AppSettings.Database.Commit();

                return sendingData;

            }
            catch (Exception ex)
            {
                // A failure outside the per-certificate block rolls back and returns null, so
                // callers must handle a null payload.
                AppSettings.Database.Rollback();
                string errorSummary = ex.Message + "|" + ex.StackTrace;
                LogManager.AddAction("Exception 10");
                LogManager.AddAction(errorSummary);
            }
            return null;


        }

        /// <summary>
        /// Converts a single certificate into a CertificateDto for upload, including emergency
        /// lighting deviations and results. If anything fails, it flags the certificate and returns
        /// null. It uses the shared caches, filling them when null. It checks that image files
        /// exist first, so a missing one produces a message the user can act on.
        /// </summary>
        public static CertificateDto GetCertificateData(certificate certificate)
        {

            string step = "";
            CertificateDto cd = null;
           
                try
                {
                // The caches filled here stay until FinishSync clears them, and UpdateCertData
                // reads the same lists.
                if(allClients == null)
                {
                    allClients = client.GetClients();
                }
                if(allInstallations == null)
                {
                    allInstallations = installation.GetInstallations();
                }
                if(allContractors == null)
                {
                    allContractors = contractor.GetContractors();
                }

                if(allEngineers == null)
                {
                    allEngineers = engineer.GetEngineers();
                }

                certificate.LoadDetails(false, true);
                step += "Loaded details.";

                // All circuits are read, so that board supply links and observation circuit links
                // can be translated to references. Schedule results are read for this certificate
                // only.
                var circuits = AppSettings.Database.Table<circuit>().ToList();
                var schedule_results = AppSettings.Database.Table<schedule_result>().Where(e => e.certificate_id == certificate.id).ToList();
                // A certificate without a reference gets a GUID and is saved before the DTO copies
                // it.
                if (string.IsNullOrEmpty(certificate.ExternalReference))
                {
                    certificate.ExternalReference = Guid.NewGuid().ToString();
                    certificate.Save(false, true);
                }
                cd = new CertificateDto(certificate);
                    step += " Casted to DTO.";
                    // This applies the same client and installation rule as GetCertDataPost.
                    // Throwing here sends control to the catch block, which flags the certificate
                    // and returns null.
                    if (certificate.client == null || certificate.client_id == 0)
                    {
                        step += "No client selected. Please open up the certificate and select a client.";
                        throw new Exception("No client selected. Please open up the certificate and select a client.");
                    }
                    if (certificate.client_is_installation.ToUpper() != "YES")
                    {
                        if (certificate.installation == null || certificate.installation_id == 0)
                        {
                            step += "No installation selected. Please open up the certificate and select an installation or tick As Client.";
                            throw new Exception("No installation selected. Please open up the certificate and select an installation or tick As Client.");
                        }
                    }
                    // Child rows without a reference get a GUID and are saved, so repeated uploads
                    // send the same reference for the same row.
                    if (certificate.certificate_details != null)
                    {
                        var dets = certificate.certificate_details;
                        if (string.IsNullOrEmpty(dets.ExternalReference))
                        {
                            dets.ExternalReference = Guid.NewGuid().ToString();
                            dets.Save(false, true);
                        }
                        cd.Details = new CertificateDetailsDto(dets);
                        step += " Details Casted.";
                    }
                    else
                    {
                        step += " Details null.";
                    }

                    if (certificate.main_supply != null)
                    {
                        if (string.IsNullOrEmpty(certificate.main_supply.ExternalReference))
                        {
                            certificate.main_supply.ExternalReference = Guid.NewGuid().ToString();
                            certificate.main_supply.Save(false, true);
                        }
                        var s = certificate.main_supply;
                        cd.MainSupply = new SupplyDto(s);
                        step += " Main supply casted.";
                    }
                    else
                    {
                        step += " main supply null.";
                    }

                    if (certificate.additional_supplies != null && certificate.additional_supplies.Any())
                    {
                        cd.AdditionalSupplies = new List<SupplyDto>();
                        foreach (var sup in certificate.additional_supplies)
                        {
                            if (string.IsNullOrEmpty(sup.ExternalReference))
                            {
                                sup.ExternalReference = Guid.NewGuid().ToString();
                                sup.Save(false, true);
                            }
                            cd.AdditionalSupplies.Add(new SupplyDto(sup));
                            step += " casted a AS. ";
                        }
                    }
                    else
                    {
                        step += " no AS.";
                    }

                    if (certificate.minor_works != null)
                    {
                        var w = certificate.minor_works;
                        if (string.IsNullOrEmpty(w.ExternalReference))
                        {
                            w.ExternalReference = Guid.NewGuid().ToString();
                            w.Save(false, true);
                        }
                        cd.MinorWorks = new MinorWorksDto(w);
                        step += " MW casted. ";
                    }
                    else
                    {
                        step += " not MW.";
                    }

                    //Boards, no need to do users circuits only
                    if (certificate.boards != null && certificate.boards.Any())
                    {
                        step += " casting boards. ";
                        cd.Boards = new List<BoardDto>();
                        foreach (var item in certificate.boards)
                        {
                            var brd = new BoardDto(item);
                            if (string.IsNullOrEmpty(brd.ExternalReference))
                            {
                                brd.ExternalReference = Guid.NewGuid().ToString();

                            }

                            // The installation comes from the cached list, so one added after the
                            // cache was filled resolves to null here.
                            brd.installation_external_reference = allInstallations.FirstOrDefault(x => x.id != 0 && x.id == item.installation_id)?.ExternalReference;
                            brd.supply_from_circuit_external_reference = circuits.FirstOrDefault(x => x.id == item.supply_from)?.ExternalReference;
                            brd.certificate_external_reference = certificate.ExternalReference;
                            step += " Board casted. ";
                            if (item.circuits != null && item.circuits.Any())
                            {
                                brd.Circuits = new List<TransferModels.CircuitDto>();
                                foreach (var c in item.circuits)
                                {
                                    brd.Circuits.Add(new TransferModels.CircuitDto(c, brd.ExternalReference));
                                }
                            }
                            step += " Circuits casted. ";
                            cd.Boards.Add(brd);
                        }
                    }
                    else
                    {
                        step += "No boards. ";
                    }

                    //Same with Obs
                    if (certificate.observations != null && certificate.observations.Any())
                    {
                        cd.Observations = new List<ObservationDto>();
                        foreach (var obs in certificate.observations)
                        {
                            step += " casting obs. ";
                            if (string.IsNullOrEmpty(obs.ExternalReference))
                            {
                                obs.ExternalReference = Guid.NewGuid().ToString();
                            }
                            string imgBase64 = "";
                            if(!string.IsNullOrEmpty(obs.photo_url))
                            {
                                string immFile = FileManager.GetFileName(obs.photo_url);
                                string ImgPath = Path.Combine(FileManager.ObsPhotoFolder, immFile);
                                // A missing photo stops the conversion with a message naming the
                                // observation number, such as "#3", so the user knows which image
                                // to replace.
                                if(!File.Exists(ImgPath))
                                {
                                    throw new Exception("Observation image not found (#" + obs.number + "). Please check your observations page for missing images and replace them.");
                                }
                                imgBase64 = GetImageBase64Async(ImgPath);
                            }
                                cd.Observations.Add(new ObservationDto
                                {
                                    ExternalReference = obs.ExternalReference,
                                    comment = obs.comment,
                                    circuit_external_reference = circuits.FirstOrDefault(x => x.id == obs.circuit_id)?.ExternalReference,
                                    schedule_item_id = obs.schedule_item_id,
                                    number = obs.number,
                                    photo_url = obs.photo_url ,
                                    ScheduleResult = (int)obs.result,
                                    PhotoBase64 = imgBase64
                                });
                                step = step + " obs (" + obs.number + ") casted. ";
                        }
                    }
                    else
                    {
                        step += " no obs. ";
                    }

                // Deviations are sent with their ExternalReference, set to a GUID first when
                // missing, and their Type as an integer.
                if (certificate.deviations != null && certificate.deviations.Any())
                {
                    cd.EmergencyLightingDeviations = new List<EmergencyLightingDeviationsDto>();
                    foreach (var obs in certificate.deviations)
                    {
                        step += " casting obs. ";
                        if (string.IsNullOrEmpty(obs.ExternalReference))
                        {
                            obs.ExternalReference = Guid.NewGuid().ToString();
                        }

                        cd.EmergencyLightingDeviations.Add(new EmergencyLightingDeviationsDto
                        {
                            ExternalReference = obs.ExternalReference,
                            ClauseNumber = obs.ClauseNumber,
                            Details = obs.Details,
                            EmergencyLightingScheduleResultId = obs.EmergencyLightingScheduleResultId,
                            Type = (int)obs.Type
                        });
                        step += " dev casted. ";
                    }
                }
                else
                {
                    step += " no devs. ";
                }

                if (certificate.associated_images != null && certificate.associated_images.Any())
                {
                    cd.AssociatedImages = new List<AssociatedImageDto>();
                    foreach (var obs in certificate.associated_images)
                    {
                        step += " casting asst imgs. ";
                        if (string.IsNullOrEmpty(obs.ExternalReference))
                        {
                            obs.ExternalReference = Guid.NewGuid().ToString();
                        }
                        string imgBase64 = "";
                        if (!string.IsNullOrEmpty(obs.photo_url))
                        {
                            string immFile = FileManager.GetFileName(obs.photo_url);
                            string ImgPath = Path.Combine(FileManager.ObsPhotoFolder, immFile);
                            // A missing associated image stops the conversion with its number in
                            // the message, like the observation check above.
                            if (!File.Exists(ImgPath))
                            {
                                throw new Exception("Associated image not found (#" + obs.number + "). Please check your associated images page for missing images and replace them.");
                            }
                            imgBase64 = GetImageBase64Async(ImgPath);
                        }
                        cd.AssociatedImages.Add(new AssociatedImageDto
                        {
                            external_reference = obs.ExternalReference,
                            note = obs.note,
                            certificate_external_reference = certificate.ExternalReference,
                            number = obs.number,
                            photo_url = obs.photo_url,
                            PhotoBase64 = imgBase64
                        });
                        step = step + " obs (" + obs.number + ") casted. ";
                    }
                }
                else
                {
                    step += " no obs. ";
                }

            //inspection results
            if (certificate.schedules != null && certificate.schedules.Any())
                    {
                        step += " casting schedules. ";
                        cd.ScheduleResults = new List<ScheduleResultDto>();

                    // Every stored result of this certificate is sent when it has schedules, with
                    // the local ids alongside the references.
                    foreach (var res in schedule_results)
                        {
                            cd.ScheduleResults.Add(new ScheduleResultDto
                            {
                                comment = res.comment,
                                schedule_item_id = res.schedule_item_id,
                                ExternalReference = res.ExternalReference,
                                scheduleresult = (int)res.result,
                                id = res.id,
                                certificate_id = certificate.id
                            });
                        }
                        step += " scheudles casted. ";
                    }
                    else
                    {
                        step += " no schedules. ";
                    }

                if (certificate.EmergencyLightingSchedule != null && certificate.EmergencyLightingSchedule.Any())
                {
                    step += " casting EL schedules. ";
                    cd.EmergencyLightingSchedules = new List<EmergencyLightingScheduleResultDto>();

                    // Emergency lighting results are read straight from the table for this
                    // certificate each time; the cached lists are not involved.
                    foreach (var res in AppSettings.Database.Table<EmergencyLightingScheduleResult>().Where(x => x.CertificateId == certificate.id).ToList())
                    {
                        cd.EmergencyLightingSchedules.Add(new EmergencyLightingScheduleResultDto
                        {
                            ExternalReference = res.ExternalReference,
                            EmergencyLightingScheduleId = res.EmergencyLightingScheduleId,
                            Outcome = res.Outcome,
                            Type = (int)res.Type
                        });

                    }

                    step += " scheudles casted. ";
                }
                else
                {
                    step += " no schedules. ";
                }

                step += " certificate added";
                    // Success clears a previous sync error and saves the row.
                    certificate.SyncError = false;
                    certificate.SyncErrorMessage = "";
                    certificate.Save(true, true);




                }
                catch (Exception ex)
                {
                LogManager.AddError(ex);
                    // On failure, the step trail is added to the message so the saved error shows
                    // how far conversion got. The null return tells the caller there is nothing to
                    // send for this certificate.
                    certificate.SyncError = true;
                    certificate.SyncErrorMessage = "Certificate " + certificate.ExternalReference + " failed to sync." + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine + step;
                    certificate.Save(true, true);
                return null;
                }

            // cd is non-null only when every step above succeeded.
            return cd;
            

        }


    }

}
