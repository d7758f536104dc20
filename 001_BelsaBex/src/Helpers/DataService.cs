/*
 * Sends the app's requests to a cloud JSON API and moves certificate and admin data between that
 * API and the local SQLite database. Nearly every network method follows one pattern. It
 * serializes a request model with DataContractJsonSerializer into a MemoryStream and POSTs it with
 * HttpWebRequest to ApiUrl plus an action name. It then blocks on the Begin/End pairs for the
 * request stream and the response, and deserializes a typed reply. The sync methods read and write
 * markers in AppSettings such as last_cert_synced, hand parsed replies to UpdateManager and drive
 * the SyncProgress display. On failure most of them write to LogManager and post the error through
 * LogError, and several also roll back the open database transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using AutoMapper;
using SQLite;
using BelsaBex.TransferModels;
using BelsaBex.Models;
using BelsaBex.Views.Generic;

namespace BelsaBex.Helpers
{
    /// <summary>
    /// All members are static, and ApiUrl is the only field that is not a constant. Apart from that
    /// base address the class keeps no state of its own; the local data it works on is reached
    /// through AppSettings.Database.
    /// </summary>
    public class DataService
    {
        /// <summary>
        /// Every request here builds its address by joining this base address to an action name
        /// with plain concatenation, so it has to end with a slash: ApiUrl + "AppLogin" gives the
        /// login endpoint. It is a static field rather than a constant, so it can be reassigned at
        /// run time, and it starts out equal to LiveUrl.
        /// </summary>
        public static string ApiUrl = "https://www.cloudsync.example/api/";
        /// <summary>
        /// Fixed base addresses for other servers that ApiUrl can be set to; each ends with a slash
        /// for the same concatenation reason.
        /// </summary>
        public const string DevUrl = "https://dev.cloudsync.example/api/";
        public const string LiveUrl = "https://www.cloudsync.example/api/";
        public const string LocalUrl = "http://localhost:54779/api/";
        public const string Dev2Url = "https://dev2.cloudsync.example/api/";

        /// <summary>
        /// Record a logo file path for deletion for when certificate user is set to auto sync
        /// Allows for cleanup when no longer needed
        /// </summary>
        /// <param name="path"></param>
        public static void AddLogoForDeletion(string path)
        {
            // Queues a logo file path in the ContractorLogosToDelete table. The lookup runs first
            // so that each path is stored at most once: a second call with the same text finds the
            // row and returns without writing. Matching compares the path text as given, so two
            // spellings of the same file count as different paths.
            var add = AppSettings.Database.Table<ContractorLogosToDelete>().FirstOrDefault(x => x.Path == path);
            if(add is not null)
            {
                return;
            }
            // Only the path is set on the new row; nothing here checks that the file exists.
            var deletion = new ContractorLogosToDelete
            {
                Path = path
            };
            deletion.Save(true, true);
        }
        /// <summary>
        /// Get stored and unsynced list of log files to delete
        /// </summary>
        /// <returns></returns>
        public static List<string> GetLogosToDelete()
        {
            // Reads the queue without changing it. The rows stay until CleanUpLogosToDelete
            // removes them, so repeated calls return the same paths.
            var toDelete = AppSettings.Database.Table<ContractorLogosToDelete>();
            if(toDelete is null)
            {
                return null;
            }
            // An empty queue gives an empty list. Each row gives one entry, and AddLogoForDeletion
            // refuses duplicates, so while rows are added only through that method each path
            // appears once.
            return toDelete.Select(x => x.Path).ToList();
        }
        /// <summary>
        /// Called after sync completed to delete any files no longer needed
        /// </summary>
        /// <returns></returns>
        public static bool CleanUpLogosToDelete()
        {
            // The rows are copied into a list first, so the deletes below do not run while a query
            // over the same table is still being enumerated.
            var toDelete = AppSettings.Database.Table<ContractorLogosToDelete>().ToList();
            foreach(var delete in toDelete)
            {
                // Only the queue row is removed, and this method opens and deletes no file on
                // disk. Once it has run, GetLogosToDelete can no longer return these paths, so
                // read them first if the files still need handling.
                delete.Delete(true);
            }
            // The method has no false result: it either returns true or lets an exception from
            // Delete escape to the caller.
            return true;
        }
        /// <summary>
        /// copies a certificate
        /// </summary>
        /// <param name="externalReference"></param>
        /// <returns></returns>
        public static async Task<SyncResult> CopyCert(string externalReference)
        {
            // Asks the server to copy the certificate with the given reference, fetches the copy
            // with DownloadCertData, stores it locally through UpdateManager.UpdateCertData and
            // confirms receipt with ConfirmCertData. When the server answers with status 200 it
            // returns a SyncResult holding Success or Error. It returns null when the download
            // yields no certificate, when the reply is not 200, or when an exception is caught.
            try
            {
                // The request carries the stored access key and this device's id, and it always
                // asks for admin data to be included with the copy.
                CopyCertificateRequest model = new CopyCertificateRequest
                {
                    AccessKey = AppSettings.GetSetting("access_key"),
                    ExternalReference = externalReference,
                    DeviceId = Globals.DeviceId,
                    IncludeAdminData = true
                };

                // The JSON body is built in memory first. The serializer's type must match the
                // model passed to WriteObject, or serialization fails and the catch block runs.
                DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(CopyCertificateRequest));
                MemoryStream stream = new MemoryStream();
                jsonSerializer.WriteObject(stream, model);
                // The rewind is required: after WriteObject the position sits at the end of the
                // stream, so without it ReadToEnd returns an empty string and an empty body is
                // posted.
                stream.Position = 0;
                StreamReader streamReader = new StreamReader(stream);
                // The action name is joined to ApiUrl with no separator, which relies on the
                // trailing slash of the base address.
                string url = DataService.ApiUrl + "AppCopyCert";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url));
                request.ContentType = "application/json"; request.Method = "POST";
                // Starts getting the request stream and blocks the calling thread for up to 30
                // seconds, since WaitOne takes milliseconds. The boolean WaitOne returns is not
                // read; EndGetRequestStream then completes the operation and raises any error from
                // it.
                IAsyncResult asyncResult = request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(30000);

                // EndGetRequestStream returns the stream the body is written to; a failed
                // connection throws here and goes to the catch block.
                Stream streamInput = request.EndGetRequestStream(asyncResult);

                // The reader returns the JSON text, which is encoded back to UTF-8 bytes for the
                // body. The serializer writes UTF-8 and the reader reads UTF-8 by default, so the
                // text comes through unchanged.
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(streamReader.ReadToEnd());

                // The body has to be fully written and flushed before BeginGetResponse below,
                // which completes the request and starts waiting for the reply.
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                await streamInput.FlushAsync();
                // do something with response
                IAsyncResult asynchronousResult = request.BeginGetResponse(null, null);
                // Same 30 second wait for the reply; EndGetResponse below blocks until the reply
                // is complete, whatever the wait returned.
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);
                // get the response
                HttpWebResponse webResponse = (HttpWebResponse)request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(OtherUserCertificatesDto));
                // The reply is deserialized straight from the network stream, which can be read
                // only once. A body that is not valid JSON for this type throws into the catch
                // block.
                OtherUserCertificatesDto response = (OtherUserCertificatesDto)deserializer.ReadObject(streamResponse);
                // Disposal comes after the object has been read, because disposing the response
                // first would close the stream still being read.
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();

                // The outcome follows the status field inside the reply, not the HTTP code. A null
                // reply or any value other than 200 skips the block and ends at FinishSync with a
                // null result.
                if (response != null && response.Status == 200)
                {
                    //there can only ever be one copy (and received instantly) so safe to take first
                    OtherUserCertificate otherUserCert = response.OtherUserCertificates.FirstOrDefault();
                    if(otherUserCert != null)
                    {
                        // The copy has its own external reference from the server, and that
                        // reference, not the one passed in, is downloaded and later confirmed.
                        // DownloadCertData's admin data flag is left at false here.
                        var download = await DownloadCertData(otherUserCert.ExternalReference);
                        if (download is null)
                        {
                            return null;
                        }
                        // DownloadCertData reports OK whenever a reply was read, even an empty
                        // one, which it replaces with an object marked unsuccessful. OK alone does
                        // not prove a certificate arrived, hence the null checks after the cast.
                        if (download.status == WSResultStatus.OK)
                        {
                            
                            // On OK the data field holds the response DTO, so this cast holds. On
                            // other statuses data holds a message string and must not be cast.
                            AppCertGetResponseDto certDataResp = (AppCertGetResponseDto)download.data;
                            if (certDataResp is null || certDataResp.Certificate is null)
                            {
                                return null;
                            }
            
                            // A new AutoMapper configuration is built on each call. ReverseMap
                            // makes every map work in both directions, and the ForMember calls
                            // apply to the reversed direction, DTO to model, where the dates
                            // arrive as text. ParseExact reads them as day/month/year
                            // hour:minute:second with the invariant culture, so 05/03 means the
                            // fifth of March. Text in any other layout throws, and the whole copy
                            // falls into the catch block.
                            var config = new MapperConfiguration(cfg =>
                            {
                                cfg.CreateMap<BelsaBex.Models.certificate, CertificateDto>().ReverseMap();
                                cfg.CreateMap<BelsaBex.Models.certificate_details, CertificateDetailsDto>().ReverseMap()
                                    .ForMember(e => e.schedule_date, opt => opt.MapFrom(src => DateTime.ParseExact(src.schedule_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)))
                                    .ForMember(e => e.inspection_date, opt => opt.MapFrom(src => DateTime.ParseExact(src.inspection_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
                                cfg.CreateMap<BelsaBex.Models.minor_works, MinorWorksDto>().ReverseMap()
                                    .ForMember(e => e.completed, opt => opt.MapFrom(src => DateTime.ParseExact(src.completed, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)))
                                    .ForMember(e => e.next_inspection, opt => opt.MapFrom(src => DateTime.ParseExact(src.next_inspection, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
                                cfg.CreateMap<BelsaBex.Models.supply, SupplyDto>().ReverseMap();
                                cfg.CreateMap<BelsaBex.Models.board, BoardDto>().ReverseMap()
                                    .ForMember(e => e.signed_date, opt => opt.MapFrom(src => DateTime.ParseExact(src.signed_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
                                cfg.CreateMap<BelsaBex.Models.observation, ObservationDto>().ReverseMap();
                                cfg.CreateMap<BelsaBex.Models.circuit, CircuitDto>().ReverseMap();
                                cfg.CreateMap<BelsaBex.Models.AssociatedImage, AssociatedImageDto>().ReverseMap();

                            });
                            var mapper = config.CreateMapper();
                            var updated = await UpdateManager.UpdateCertData(certDataResp.Certificate, mapper, null);
                            // Confirmation is sent only when the local update reports success. Its
                            // own result is not checked, so a failed confirmation still gives
                            // Success below.
                            if (updated)
                            {
                                await DataService.ConfirmCertData(new List<string> { otherUserCert.ExternalReference });
                            }
                            
                        }
                        // Here Success depends only on the download status. A download that
                        // returned OK but was not stored locally still reports Success, and a
                        // non-OK download reports Error.
                        return new SyncResult
                        {
                            Status = download.status == WSResultStatus.OK ? SynnStatus.Success : SynnStatus.Error
                        };
                    }
                    // Reached when the server replied with status 200 but listed no certificate.
                    return new SyncResult
                    {
                        Status = SynnStatus.Error
                    };
                }
            }
            catch (Exception ex)
            {
                // The message and stack trace are joined with a pipe, the same layout that every
                // catch block in this class that calls LogError sends to the cloud.
                var error = ex.Message + "|" + ex.StackTrace;
                // LogError handles its own failures and returns false, so reporting cannot throw
                // out of this catch block; the returned flag is not used.
                var resp = await DataService.LogError(new LogErrorModel
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    date_stamp = DateTime.Now,
                    error_details = error
                });
            }
            // Reached only after a reply that was null or not 200, or after an exception. The
            // Success and Error returns above leave without calling FinishSync.
            UpdateManager.FinishSync();
            return null;
        }
        /// <summary>
        /// gets list of other user certs that our user has access to but doesn't own
        /// </summary>
        /// <returns></returns>
        public static async Task<OtherUserCertificatesDto> GetOtherUserCerts()
        {
            try
            {
                // Fetches certificates owned by other users that this user can reach. The request
                // carries only the access key, under the property name Access_key.
                OtherUserCertsRequest request = new OtherUserCertsRequest
                {
                    Access_key = AppSettings.GetSetting("access_key")
                };

                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(OtherUserCertsRequest));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();
                _Serializer.WriteObject(_Stream, request);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppGetUserCerts";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                // Like the other account and lookup calls, both waits here are 30 seconds.
                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //Make sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(OtherUserCertificatesDto));
                // The reply is read directly from the network stream, with no in-memory copy.
                OtherUserCertificatesDto response = (OtherUserCertificatesDto)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                // Copied entries get " (copied)" appended to their CertificateReference, so JOB12
                // comes back as JOB12 (copied). Only the returned objects change; nothing is
                // stored. A null list makes the loop throw, and the method then returns null.
                foreach(var x in response.OtherUserCertificates)
                {
                    if (x.HasBeenCopied)
                    {
                        x.CertificateReference = x.CertificateReference + " (copied)";
                    }
                }
                
                // The reply is returned without looking at any status field, unlike CopyCert,
                // which requires status 200.
                return response;
            }
            catch
            {

            }
            // Every failure, from network errors to bad JSON, is absorbed by the empty catch block
            // and reported only as null, so callers cannot tell the causes apart.
            return null;
        }
        /// <summary>
        /// validates a purchase or restore request
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<PurchaseResponseModel> ValidatePurchase(PurchaseModel model)
        {
            // Posts the caller's purchase model unchanged to AppPurchase and returns the parsed
            // reply. Any exception gives null, with nothing logged locally or in the cloud.
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(PurchaseModel));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();
                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppPurchase";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                // Purchase validation uses the short 30 second waits, like the login and password
                // calls.
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //Make sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(PurchaseResponseModel));
                PurchaseResponseModel response = (PurchaseResponseModel)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                // The reply is returned as parsed; judging whether the purchase is valid is left
                // to the caller.
                return response;
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// gets access key after sucessful validated purchase or restore
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<GetTokenResponseModel> GetToken(GetTokenModel model)
        {
            // Exchanges a validated purchase for an access key at AppAccessToken. Like
            // ValidatePurchase, it returns null on any exception without logging.
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(GetTokenModel));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();
                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppAccessToken";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //Make sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(GetTokenResponseModel));
                // A reply that does not match GetTokenResponseModel throws during deserialization
                // and ends as null.
                GetTokenResponseModel response = (GetTokenResponseModel)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                return response;
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// gets updates from cloud
        /// </summary>
        /// <returns></returns>
        public static async Task<SyncResult> SyncCertGet()
        {
            // The result object is created before the try block so the catch block can record the
            // error. Status becomes Success only after UpdateCertificates has finished.
            var syncResponse = new SyncResult();
            try
            {
                // Marks the start of the certificate download in the action log, for reading
                // alongside the exception entries written by the catch block.
                LogManager.AddAction($"SyncCertGet Start");

                // The last sync marker is sent exactly as stored, with no default. It can be
                // empty, for example right after SyncCertGetV2 has cleared it.
                string since = AppSettings.GetSetting("last_cert_synced");
                GetUpdatesDto model = new GetUpdatesDto
                {
                    SinceDate = since,
                    access_key = AppSettings.GetSetting("access_key"),
                    DeviceId = Globals.DeviceId
                };
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(GetUpdatesDto));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();
                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                // This path calls AppGetCertUpdates and expects AppGetCertUpdatesDto.
                // SyncCertGetV2 calls AppCertGetUpdates and expects AppCertGetUpdatesDto, so the
                // two action names and reply types must not be swapped.
                string urlAddress = DataService.ApiUrl + "AppGetCertUpdates";
                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json"; _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                // Both waits here are five minutes (300000 milliseconds) instead of the 30 seconds
                // used for account calls.
                asyncResult.AsyncWaitHandle.WaitOne(300000);
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                await streamInput.FlushAsync();
                // do something with response
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(300000);
                // get the response
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream responseStream = webResponse.GetResponseStream();

                // The whole reply is copied into memory and rewound before deserializing, so the
                // serializer reads from a seekable buffer instead of the network stream.
                MemoryStream stream = new MemoryStream();
                responseStream.CopyTo(stream);
                stream.Position = 0;
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(AppGetCertUpdatesDto));
                AppGetCertUpdatesDto response = (AppGetCertUpdatesDto)deserializer.ReadObject(stream);
                streamInput.Dispose();
                webResponse.Dispose();
                stream.Dispose();
                // UpdateCertificates writes the reply into the local database. An exception from
                // it lands in the catch block, which rolls the database back.
                await UpdateManager.UpdateCertificates(response);
                syncResponse.Status = SynnStatus.Success;
                // Abort is called only after the body has been read and the streams disposed, so
                // it cannot cut off data still in use.
                _Request.Abort();
            }
            catch (Exception e)
            {
                // Rolls back any transaction the update step left open, so writes made inside it
                // are discarded when the sync fails.
                AppSettings.Database.Rollback();
                var error = e.Message + "|" + e.StackTrace;
                // A fixed tag and then the full error text go to the local action log before the
                // error is sent to the cloud.
                LogManager.AddAction("Exception 568383");
                LogManager.AddAction(error);
                var resp = await DataService.LogError(new LogErrorModel
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    date_stamp = DateTime.Now,
                    error_details = error
                });
                // The caller gets Error and the bare message; the stack trace goes only to the
                // logs.
                syncResponse.Status = SynnStatus.Error;
                syncResponse.Errors.Add(e.Message);
            }
            return syncResponse;
        }
        /// <summary>
        /// gets updates from cloud v2
        /// </summary>
        /// <returns></returns>
        public static async Task<SyncResult> SyncCertGetV2()
        {
            // Newer certificate download. It uses the same request model as SyncCertGet but a
            // different action and reply type, shows progress, and leaves the outcome to
            // UpdateManager.HandleCertUpdates.
            var syncResponse = new SyncResult();
            try
            {
                LogManager.AddAction($"SyncCertGetV2 Start");

                // The progress text and indicator are set before the long request, so the user
                // sees activity while the call blocks.
                await SyncProgress.SetText("Checking for updated certificates in cloud...");
                await SyncProgress.ShowActivityIndicator();

                // Sends the same since marker and request fields as SyncCertGet.
                string since = AppSettings.GetSetting("last_cert_synced");
                GetUpdatesDto model = new GetUpdatesDto
                {
                    SinceDate = since,
                    access_key = AppSettings.GetSetting("access_key"),
                    DeviceId = Globals.DeviceId
                };
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(GetUpdatesDto));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();
                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppCertGetUpdates";
                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                // The request Timeout is set to five minutes, in addition to the explicit waits
                // below.
                _Request.Timeout = 300000;
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(300000);
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                await streamInput.FlushAsync();
                // do something with response
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                // The reply wait here is 600000 milliseconds, ten minutes, twice the wait for the
                // request stream.
                asynchronousResult.AsyncWaitHandle.WaitOne(600000);
                // get the response
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream responseStream = webResponse.GetResponseStream();

                MemoryStream stream = new MemoryStream();
                responseStream.CopyTo(stream);
                stream.Position = 0;
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(AppCertGetUpdatesDto));
                AppCertGetUpdatesDto response = (AppCertGetUpdatesDto)deserializer.ReadObject(stream);
                streamInput.Dispose();
                webResponse.Dispose();
                stream.Dispose();
                // Here Abort runs before the data is handed on, since the reply is already fully
                // in memory and all streams are disposed.
                _Request.Abort();
                // HandleCertUpdates decides the returned status, so this method can return any
                // status that call produces, not only Success or Error.
                var result = await UpdateManager.HandleCertUpdates(response);
                // The marker is cleared after HandleCertUpdates returns, whatever status it gave,
                // so the next request sends an empty SinceDate. If HandleCertUpdates throws, the
                // catch block runs instead and the marker keeps its old value.
                AppSettings.SetSetting("last_cert_synced", "", false);
                syncResponse.Status = result.Status;
            }
            catch (Exception e)
            {
                AppSettings.Database.Rollback();
                var error = e.Message + "|" + e.StackTrace;
                LogManager.AddAction("Exception 568383");
                LogManager.AddAction(error);
                var resp = await DataService.LogError(new LogErrorModel
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    date_stamp = DateTime.Now,
                    error_details = error
                });
                syncResponse.Status = SynnStatus.Error;
                syncResponse.Errors.Add(e.Message);
            }
            return syncResponse;
        }
        /// <summary>
        /// called from apigetcertupdates to save the data
        /// </summary>
        /// <param name="resp"></param>
        /// <returns></returns>
        public static async Task<UpdatesServerCertReturnDto> RunCertGetAsync(AppGetCertUpdatesDto resp)
        {

            // Collects observation photo data for the caller. It is returned whether the database
            // work was committed or rolled back.
            var SyncResponse = new UpdatesServerCertReturnDto();

            try
            {
                // Every write in this method happens inside this one transaction. It is committed
                // after all certificates and rolled back in the catch block, so a failure in any
                // certificate undoes the deletions and updates of all of them.
                AppSettings.Database.BeginTransaction();
                // This configuration has no date conversions and no image map, unlike the one in
                // CopyCert. The certificate's own fields are copied by hand below rather than
                // mapped.
                var configm = new MapperConfiguration(cfg =>
                {
                    cfg.CreateMap<BelsaBex.Models.certificate, CertificateDto>().ReverseMap();
                    cfg.CreateMap<BelsaBex.Models.certificate_details, CertificateDetailsDto>().ReverseMap();
                    cfg.CreateMap<BelsaBex.Models.minor_works, MinorWorksDto>().ReverseMap();
                    cfg.CreateMap<BelsaBex.Models.supply, SupplyDto>().ReverseMap();
                    cfg.CreateMap<BelsaBex.Models.board, BoardDto>().ReverseMap();
                    cfg.CreateMap<BelsaBex.Models.observation, ObservationDto>().ReverseMap();
                    cfg.CreateMap<BelsaBex.Models.circuit, CircuitDto>().ReverseMap();
                });
                // All local certificates are loaded once, and deleted references are matched
                // against this list in memory.
                var certificates = AppSettings.Database.Table<certificate>().ToList();
                // References with no local certificate are skipped; a matched certificate is
                // deleted together with its attached records.
                foreach(string id in resp.DeletedCerts)
                {
                    certificate cert_t = certificates.FirstOrDefault(x => x.ExternalReference == id);
                    if(cert_t != null)
                    {
                        // LoadDetails runs before the delete, the same step taken before each
                        // found or created certificate is changed below.
                        cert_t.LoadDetails(false, false);
                        await cert_t.DeleteEverythingAsync();
                    }
                }

                var mapper = configm.CreateMapper();
                
                // When no certificates come back, only the deletions above take effect before the
                // commit.
                if (resp.Certificates != null && resp.Certificates.Any())
                {
                    // The lookup lists are read once, before the loop, so records added during the
                    // loop are not in them. If one reply lists the same external reference twice,
                    // each entry creates its own new certificate.
                    var allEngineers = AppSettings.Database.Table<BelsaBex.Models.engineer>().ToList();
                    var allClients = AppSettings.Database.Table<BelsaBex.Models.client>().ToList();
                    var allInstallations = AppSettings.Database.Table<BelsaBex.Models.installation>().ToList();
                    var allContractors = AppSettings.Database.Table<BelsaBex.Models.contractor>().ToList();
                    var certs = AppSettings.Database.Table<BelsaBex.Models.certificate>().ToList();
                    foreach (var certificate in resp.Certificates)
                    {
                        // This new object is used only when no local certificate has the same
                        // external reference; its type is cast from the DTO value.
                        BelsaBex.Models.certificate cert = new BelsaBex.Models.certificate
                        {
                            type = (BelsaBex.Enums.CertificateType)certificate.type
                        };
                        var isCreate = false;
                        // An existing certificate is updated in place and keeps its local id, so
                        // local rows that point to it stay linked.
                        if (certs.FirstOrDefault(x => x.ExternalReference == certificate.ExternalReference) != null)
                        {
                            cert = certs.FirstOrDefault(x => x.ExternalReference == certificate.ExternalReference);
                            cert.LoadDetails(false, false);
                        }
                        else
                        {

                            // Auto referencing applies only to certificates created here, and only
                            // when the setting is exactly "Yes".
                            if (AppSettings.GetSetting("auto_ref") == "Yes")
                            {
                                //increment next ref number
                                var current = AppSettings.GetSetting("ref_next_number");
                                // When auto referencing is on, each certificate created here uses
                                // up one reference number, so the stored next number moves forward
                                // by one and is padded back to its width, because int.Parse
                                // drops the leading zeros. For example, "0042" is stored as "0043".
                                // int.Parse throws if the setting holds anything other than an
                                // integer. The whole download transaction is then rolled back.
                                int nextnumber = int.Parse(current);
                                nextnumber++;
                                AppSettings.SetSetting("ref_next_number", nextnumber.ToString().PadLeft(current.Length, '0'), false);
                            }

                            // The server's reference is set before Create, so the new row carries
                            // it from the start. LoadDetails afterwards prepares the new record
                            // for the child handling below.
                            cert.ExternalReference = certificate.ExternalReference;
                            await cert.Create();
                            cert.LoadDetails(false, false);
                            isCreate = true;
                        }
                        // For a newly created certificate whose DTO includes boards, any boards
                        // already attached to the new record are deleted, so only the server's
                        // boards remain. Without incoming boards they are kept.
                        if (isCreate && certificate.Boards != null && certificate.Boards.Any())
                        {
                            foreach (var bde in cert.boards)
                            {
                                bde.Delete(true);
                            }
                        }
                        // Plain fields are copied directly. A null client_is_installation becomes
                        // an empty string in this field, while ClientIsInstallation further down
                        // receives the raw value.
                        cert.job_no = certificate.job_no;
                        cert.master_no = certificate.master_no;
                        cert.client_is_installation = certificate.client_is_installation ?? "";

                        // An empty value, or the text of DateTime.MinValue in this layout, leaves
                        // the local date unchanged, so the server cannot clear a date this way.
                        // Any other text must match day/month/year hour:minute:second exactly, or
                        // ParseExact throws and the whole batch rolls back.
                        if (!string.IsNullOrEmpty(certificate.design1_date) && certificate.design1_date != "01/01/0001 00:00:00")
                        {
                            cert.design1_date = DateTime.ParseExact(certificate.design1_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        if (!string.IsNullOrEmpty(certificate.design2_date) && certificate.design2_date != "01/01/0001 00:00:00")
                        {
                            cert.design2_date = DateTime.ParseExact(certificate.design2_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        if (!string.IsNullOrEmpty(certificate.construction_date) && certificate.construction_date != "01/01/0001 00:00:00")
                        {
                            cert.construction_date = DateTime.ParseExact(certificate.construction_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        if (!string.IsNullOrEmpty(certificate.inspection1_date) && certificate.inspection1_date != "01/01/0001 00:00:00")
                        {
                            cert.inspection1_date = DateTime.ParseExact(certificate.inspection1_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        if (!string.IsNullOrEmpty(certificate.inspection2_date) && certificate.inspection2_date != "01/01/0001 00:00:00")
                        {
                            cert.inspection2_date = DateTime.ParseExact(certificate.inspection2_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        if (!string.IsNullOrEmpty(certificate.validate_date) && certificate.validate_date != "01/01/0001 00:00:00")
                        {
                            cert.validate_date = DateTime.ParseExact(certificate.validate_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        // Validation results and departure and exception texts are overwritten,
                        // even when the server sends null for them.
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

                        if (!string.IsNullOrEmpty(certificate.next_due_date) && certificate.next_due_date != "01/01/0001 00:00:00")
                        {
                            cert.next_due_date = DateTime.ParseExact(certificate.next_due_date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        }

                        // A downloaded certificate always ends with HasBeenClaimed false. The
                        // reassignment and copy flags follow the server, and HasBeenCopiedByName
                        // is stored in HasBeenCopyByName.
                        cert.IsReassigned = certificate.IsReassigned;
                        cert.HasBeenClaimed = false;
                        cert.HasBeenCopied = certificate.HasBeenCopied;
                        cert.HasBeenCopyByName = certificate.HasBeenCopiedByName;
                        // Only existing certificates are cleared here; new ones were handled by
                        // the board removal above. Circuits are deleted before the board that
                        // holds them, and for schedule items only their results are removed.
                        if (!isCreate)
                        {
                            //clear child objects before recreation to avoid duplication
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
                            // Documents are removed here, and nothing later in this method adds
                            // documents back from the DTO.
                            if (cert.documents != null)
                            {
                                await cert.DeleteDocuments();
                            }

                            if (cert.main_supply != null)
                            {
                                cert.main_supply.Delete(true);
                            }
                            if (cert.additional_supplies != null)
                            {
                                foreach (var sup in cert.additional_supplies)
                                {
                                    sup.Delete(true);
                                }
                            }
                            if (cert.boards != null)
                            {
                                foreach (var board in cert.boards)
                                {
                                    if (board.circuits != null)
                                    {
                                        foreach (var circ in board.circuits)
                                        {
                                            circ.Delete(true);
                                        }
                                    }
                                    board.Delete(true);
                                }
                            }
                            // The schedule items stay; only their saved results are deleted, and
                            // incoming results are matched to the items again further down.
                            foreach (var item in cert.schedules)
                            {
                                item.result?.Delete(true);
                            }
                        }


                        // When the DTO has no details, certificate_details_id is left as it was.
                        var cde = new certificate_details();
                        if (certificate.Details != null)
                        {
                            cde = mapper.Map<CertificateDetailsDto, certificate_details>(certificate.Details);
                            // The schedule engineer is resolved from its external reference to the
                            // local engineer id, or 0 when no local engineer matches.
                            cde.schedule_engineer_id = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.Details.schedule_engineer_external_reference) is null ? 0 : allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.Details.schedule_engineer_external_reference).id;
                            // Each child row is saved before its id is read, because the
                            // certificate links to the child through that id.
                            cde.Save(false, true);
                            cert.certificate_details_id = cde.id;
                        }
                        if (certificate.MinorWorks != null)
                        {
                            // Minor works are stored as a new row and linked through
                            // minor_works_id, the same way as the details.
                            var mw = mapper.Map<MinorWorksDto, minor_works>(certificate.MinorWorks);
                            mw.Save(false, true);
                            cert.minor_works_id = mw.id;
                        }

                        if (certificate.MainSupply != null)
                        {
                            // The main supply is linked from the certificate side through
                            // main_supply_id.
                            var ms = mapper.Map<SupplyDto, supply>(certificate.MainSupply);
                            ms.Save(false, true);
                            cert.main_supply_id = ms.id;
                        }
                        if (certificate.AdditionalSupplies != null && certificate.AdditionalSupplies.Any())
                        {
                            // Additional supplies point to the certificate through certificate_id,
                            // the other way round from the main supply.
                            foreach (var addition in certificate.AdditionalSupplies)
                            {
                                var asup = mapper.Map<SupplyDto, supply>(addition);
                                asup.certificate_id = cert.id;
                                asup.Save(false, true);
                            }
                        }

                        // These lists hold only the rows saved from this DTO. Board supply links
                        // and observation circuit links below are resolved against them, never
                        // against older local rows.
                        var savedBoards = new List<board>();
                        var savedCircuits = new List<circuit>();
                        if (certificate.Boards != null)
                        {

                            foreach (var board in certificate.Boards)
                            {
                                var b = mapper.Map<BoardDto, BelsaBex.Models.board>(board);
                                b.certificate_id = cert.id;
                                // An empty engineer reference keeps whatever engineer_id the
                                // mapper produced; a reference with no local match sets it to 0.
                                if (!string.IsNullOrEmpty(board.engineer_external_reference))
                                {
                                    b.engineer_id = allEngineers.FirstOrDefault(x => x.ExternalReference == board.engineer_external_reference)?.id ?? 0;
                                }
                                b.Save(false, true);
                                savedBoards.Add(b);
                                if (board.Circuits != null)
                                {
                                    foreach (var circ in board.Circuits)
                                    {
                                        var c = mapper.Map<CircuitDto, circuit>(circ);
                                        // Each circuit is linked to the local id of the board just
                                        // saved, which replaces any board id the mapper produced.
                                        c.board_id = b.id;
                                        c.Save(false, true);
                                        savedCircuits.Add(c);
                                    }
                                }
                            }
                            //set supply from ids now its relates to local db ids
                            foreach (var board in certificate.Boards.Where((x) => !string.IsNullOrEmpty(x.supply_from_circuit_external_reference)))
                            {
                                // mBoard is the instance held in savedBoards. Setting supply_from
                                // here changes that instance, and it is saved again below.
                                var mBoard = savedBoards.FirstOrDefault(x => x.ExternalReference == board.ExternalReference);
                                if (mBoard != null)
                                {
                                    // This second pass runs after every board and circuit has been
                                    // saved, because the feeding circuit can belong to a board
                                    // later in the list. Take boards A then B, with A fed from a
                                    // circuit on B: when A was saved, B's circuits had no local
                                    // ids yet. Without a matching saved circuit, supply_from is
                                    // not changed.
                                    var supplyCircuit = savedCircuits.FirstOrDefault(x => x.ExternalReference == board.supply_from_circuit_external_reference);
                                    if (supplyCircuit != null)
                                    {
                                        mBoard.supply_from = supplyCircuit.id;
                                        mBoard.Save(false, true);
                                    }
                                }
                            }
                        }

                        // Client, installation, contractor and engineer links all follow one rule.
                        // The server reference is looked up in the lists read before the loop, and
                        // the local id is set only when a match is found whose own reference is
                        // not empty. That second check stops a missing reference from matching a
                        // local record that also has none. Without a match the old link is kept.
                        var client = allClients.FirstOrDefault(x => x.ExternalReference == certificate.client_external_reference);
                        if (client != null && !string.IsNullOrEmpty(client.ExternalReference))
                        {
                            cert.client_id = client.id;
                        }

                        // The installation link follows the same rule as the client.
                        var installation = allInstallations.FirstOrDefault(x => x.ExternalReference == certificate.installation_external_reference);
                        if (installation != null && !string.IsNullOrEmpty(installation.ExternalReference))
                        {
                            cert.installation_id = installation.id;
                        }
                       

                        // Each stage's contractor is resolved by that rule against the same
                        // contractor list, so one contractor can fill several stages.
                        var design_contractor = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_design1_external_reference);
                        if (design_contractor != null && !string.IsNullOrEmpty(design_contractor.ExternalReference))
                        {
                            cert.con_design1_id = design_contractor.id;
                        }

                        var design2_contractor = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_design2_external_reference);
                        if (design2_contractor != null && !string.IsNullOrEmpty(design2_contractor.ExternalReference))
                        {
                            cert.con_design2_id = design2_contractor.id;
                        }

                        var construction_contractor = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_construction_external_reference);
                        if (construction_contractor != null && !string.IsNullOrEmpty(construction_contractor.ExternalReference))
                        {
                            cert.con_construction_id = construction_contractor.id;
                        }

                        var inspection_contractor = allContractors.FirstOrDefault(x => x.ExternalReference == certificate.con_inspection_external_reference);
                        if (inspection_contractor != null && !string.IsNullOrEmpty(inspection_contractor.ExternalReference))
                        {
                            cert.con_inspection_id = inspection_contractor.id;
                        }


                        // Each stage's engineer resolves the same way; the first inspection
                        // engineer's reference comes from eng_inspection1_reference, which has no
                        // "external" in its name.
                        var design_eng = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_design1_external_reference);
                        if (design_eng != null && !string.IsNullOrEmpty(design_eng.ExternalReference))
                        {
                            cert.eng_design1_id = design_eng.id;
                        }

                        var design2_eng = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_design2_external_reference);
                        if (design2_eng != null && !string.IsNullOrEmpty(design2_eng.ExternalReference))
                        {
                            cert.eng_design2_id = design2_eng.id;
                        }

                        var construction_eng = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_con_external_reference);
                        if (construction_eng != null && !string.IsNullOrEmpty(construction_eng.ExternalReference))
                        {
                            cert.eng_con_id = construction_eng.id;
                        }

                        var inspection1_eng = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_inspection1_reference);
                        if (inspection1_eng != null && !string.IsNullOrEmpty(inspection1_eng.ExternalReference))
                        {
                            cert.eng_inspection1_id = inspection1_eng.id;
                        }

                        var inspection2_eng = allEngineers.FirstOrDefault(x => x.ExternalReference == certificate.eng_inspection2_external_reference);
                        if (inspection2_eng != null && !string.IsNullOrEmpty(inspection2_eng.ExternalReference))
                        {
                            cert.eng_inspection2_id = inspection2_eng.id;
                        }

                        // Incoming results are matched to local schedule items by item id, so the
                        // server's schedule_item_id values must equal local ids. Items with no
                        // matching result are left untouched.
                        if (cert.schedules != null)
                        {
                            foreach (var item in cert.schedules)
                            {
                                var res = certificate.ScheduleResults.FirstOrDefault(x => x.schedule_item_id == item.id);
                                if (res != null)
                                {
                                    if (item.result == null)
                                    {
                                        // A result is created when the item has none; otherwise
                                        // the existing object's result and comment are
                                        // overwritten. Each matched result is then saved.
                                        item.result = new schedule_result
                                        {
                                            schedule_item_id = item.id,
                                            comment = res.comment,
                                            result = (BelsaBex.Models.ScheduleResult)res.scheduleresult,
                                            certificate_id = cert.id
                                        };
                                    }
                                    else
                                    {
                                        item.result.result = (BelsaBex.Models.ScheduleResult)res.scheduleresult;
                                        item.result.comment = res.comment;
                                    }
                                    item.result.Save(true, true);
                                }

                            }
                        }
                        if (certificate.Observations != null)
                        {
                            SyncResponse.Logos = new List<LogoDto>();
                            foreach (var obs in certificate.Observations)
                            {
                                // Each observation is stored as a new row for this certificate,
                                // with its result taken from the DTO's ScheduleResult value.
                                var o = mapper.Map<ObservationDto, observation>(obs);
                                o.certificate_id = cert.id;
                                o.result = (BelsaBex.Models.ScheduleResult)obs.ScheduleResult;
                                // The circuit link and schedule item are set only when the
                                // observation's circuit reference matches a circuit saved from
                                // this DTO; otherwise both keep the mapped values.
                                var circuit = savedCircuits.FirstOrDefault(x => x.ExternalReference == obs.circuit_external_reference);
                                if (circuit != null)
                                {
                                    o.circuit_id = circuit.id;
                                    o.schedule_item_id = obs.schedule_item_id;
                                }
                                if (!string.IsNullOrEmpty(obs.photo_url))
                                {

                                    // The file name is the part after the last slash:
                                    // photos/a1.jpg gives a1.jpg, and a URL ending in a slash
                                    // gives an empty name. The name and base64 data go onto the
                                    // returned object, and the stored path is rewritten to
                                    // /ObservationPhotos/ followed by that name.
                                    string[] segments = obs.photo_url.Split('/');
                                    string fileName = segments[segments.Length - 1];
                                    SyncResponse.Photos.Add(new ObservationImageDto
                                    {
                                        fileName = fileName,
                                        base64 = obs.PhotoBase64
                                    });
                                    o.photo_url = "/ObservationPhotos/" + fileName;
                                    
                                }
                                o.Save(true, true);
                            }
                        }
                        //updated cert save after as it will look to local circuits etc
                        cert.Save(false, false);
                    }
                }

                // The commit runs once, after every certificate has been processed.
                AppSettings.Database.Commit();
            }
            catch (Exception e)
            {
                // Rolls back all deletions and updates from this call. The error is logged but not
                // rethrown, so the method still returns normally.
                AppSettings.Database.Rollback();
                var error = e.Message + "|" + e.StackTrace;
                await DataService.LogError(new LogErrorModel
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    date_stamp = DateTime.Now,
                    error_details = error
                });
            }
            return SyncResponse;
        }
     

        /// <summary>
        /// gets admin data from cloud
        /// </summary>
        /// <returns></returns>
        public static async Task<SyncResult> SyncGet()
        {
            // Downloads admin data. Status is set here only when the reply reports failure. A
            // successful reply returns UpdateAdminData's result instead, and the catch block
            // leaves Status at its default.
            var SyncResponse = new SyncResult();
            try
            {
                LogManager.AddAction($"Start SyncGet");

                await SyncProgress.SetText("Checking for updated admin data...");

                // last_updated tracks admin data, separate from last_cert_synced, which tracks
                // certificates.
                string since = AppSettings.GetSetting("last_updated");
                GetUpdatesDto model = new GetUpdatesDto
                {
                    SinceDate = since,
                    access_key = AppSettings.GetSetting("access_key")
                };
                // The settings date is read and test-parsed, but the parsed value is neither kept
                // nor sent. Its only effect is that text in the wrong format throws and the call
                // ends in the catch block; an empty setting is replaced first so that it parses.
                string date = AppSettings.GetSetting("date_settings_updated");
                if (string.IsNullOrEmpty(date))
                {
                    date = "01/01/0001 00:00:00";
                }
                DateTime.ParseExact(date, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(GetUpdatesDto));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();
                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppGetUpdates";
                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                   _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                // The request stream wait is 30 seconds, but the reply wait below is much longer.
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //Make sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                // The reply wait is twenty minutes (1200000 milliseconds), the longest in this
                // class.
                asynchronousResult.AsyncWaitHandle.WaitOne(1200000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream responseStream = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(CheckUpdatesDto));
                CheckUpdatesDto response = (CheckUpdatesDto)deserializer.ReadObject(responseStream);
                streamInput.Dispose();
                webResponse.Dispose();
                responseStream.Dispose();
                // Abort comes after the reply has been fully read and every stream disposed.
                _Request.Abort();

                // A successful reply goes straight to UpdateAdminData, and its result becomes this
                // method's result.
                if (response != null && response.Success)
                {
                    LogManager.AddAction("AppGetUpdates request success, saving data");
                    //all fine
                    var res = UpdateManager.UpdateAdminData(response);
                    return res;
                }
                else
                {
                    // UNAUTHORIZED becomes the Unauthorised sync status, kept apart from a plain
                    // Error so the caller can tell a rejected key from other failures. Any other
                    // failure becomes Error.
                    if (response.Status == WSResultStatus2.UNAUTHORIZED)
                    {
                        LogManager.AddAction("AppGetUpdates: Unauthorised request, logout needed");
                        SyncResponse.Status = SynnStatus.Unauthorised;
                    }
                    else
                    {
                        LogManager.AddAction("AppGetUpdates: Unauthorised request, logout needed");
                        SyncResponse.Status = SynnStatus.Error;
                    }
                }
                return SyncResponse;
            }
            catch (Exception e)
            {
                LogManager.AddAction("Exception 34543");
                var error = e.Message + "|" + e.StackTrace;
                LogManager.AddAction(error);
                var resp = await DataService.LogError(new LogErrorModel
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    date_stamp = DateTime.Now,
                    error_details = error
                });
                // Unlike the certificate sync methods, this catch block adds the full error text,
                // stack trace included, and does not set Status.
                SyncResponse.Errors.Add(error);
                return SyncResponse;
            }
        }

        /// <summary>
        /// Reads the whole file into memory and returns it as base64; despite the name it runs
        /// synchronously. Base64 output is four characters for every three bytes, rounded up, so a
        /// 3-byte file gives 4 characters and a 4-byte file gives 8. A missing file throws.
        /// </summary>
        private static string GetImageBase64Async(string file)
        {
            return Convert.ToBase64String(File.ReadAllBytes(file));
        }

        /// <summary>
        /// sends certificate data to the cloud
        /// </summary>
        /// <returns></returns>
        public static async Task<SyncResult> SyncCertPost()
        {
            //sync post originally (pre v4) had no drill down on detail loss which means
            //it creates entire certificate anew (removing all subrecrods / docs) on every sync
            //this means it doesnt support two way sync at all. This will remain for legacy users
            //v4 version below only syncs changed certificates and supports multi device

            var syncResult = new SyncResult();
            try
            {
                LogManager.AddAction($"SyncCertPost Start");


                // The last sync time is passed to the upload builder; an empty setting becomes the
                // DateTime.MinValue text, the earliest possible time.
                string since = AppSettings.GetSetting("last_cert_synced");
                if (string.IsNullOrEmpty(since))
                {
                    since = "01/01/0001 00:00:00";
                }
                var last_updated = DateTime.MinValue;
                if (!string.IsNullOrEmpty(since))
                {
                    try
                    {
                        // Text in the wrong format falls back to DateTime.MinValue instead of
                        // failing the sync.
                        last_updated = DateTime.ParseExact(since, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        last_updated = DateTime.MinValue;
                    }
                }
                // UpdateManager.GetCertDataPost builds the upload using that time. A null result
                // stops the sync before any request is made.
                var dto = await UpdateManager.GetCertDataPost(last_updated);
                if (dto is null)
                {
                    syncResult.Status = SynnStatus.Error;
                    syncResult.Errors.Add("Error preparing data for sync");
                    return syncResult;
                }
                // The upload is serialized in one piece, so its size grows with the number of
                // certificates sent.
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(PostCertsDto));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();
                _Serializer.WriteObject(_Stream, dto);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                LogManager.AddAction($"Post data to apppostcertupdates");
                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(DataService.ApiUrl + "AppPostCertUpdates"));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                // Certificate uploads use ten-minute waits (600000 milliseconds) for both the
                // request stream and the reply.
                asyncResult.AsyncWaitHandle.WaitOne(600000);
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);

                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());                

                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(600000);
                // get the response
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream responseStream = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(CertSyncPostResponse));
                CertSyncPostResponse response = (CertSyncPostResponse)deserializer.ReadObject(responseStream);
                // Only a status of 500 in the reply body counts as failure; any other value goes
                // on to read TimeSynced.
                if(response.Status == 500)
                {
                    syncResult.Status = SynnStatus.Error;
                    syncResult.Errors.Add("SyncCertPost failed due to an error");
                    return syncResult;
                }
                // The server's sync time is parsed and stored in the same layout, so it becomes
                // the since value for the next SyncCertPost and SyncCertGet. A TimeSynced in
                // another layout throws, and the marker is not updated.
                var tm = DateTime.ParseExact(response.TimeSynced, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                AppSettings.SetSetting("last_cert_synced", tm.ToString("dd/MM/yyyy HH:mm:ss"), false);
                // Only certificates that were in the upload are looked up and saved again.
                var ids = dto.Certificates.Select(e => e.ExternalReference).ToList();
                var certs = AppSettings.Database.Table<certificate>().Where(e => ids.Contains(e.ExternalReference)).ToList();
                //need to save synced date and clear models - cant clear models as object misbehaves when used
                AppSettings.Database.BeginTransaction();
                // All of these saves run inside one transaction, which is committed after the
                // loop.
                foreach (var cert in certs)
                {
                    
                    cert.Save(false, false);
                }
                AppSettings.Database.Commit();

                // Abort runs after the reply has been read and the local saves committed.
                _Request.Abort();
                syncResult.Status = SynnStatus.Success;
            }
            catch (Exception ex)
            {
                var error = ex.Message + "|" + ex.StackTrace;
                LogManager.AddAction("Exception 10");
                LogManager.AddAction(error);
                var resp = await DataService.LogError(new LogErrorModel
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    date_stamp = DateTime.Now,
                    error_details = error
                });
                // Error status and the bare message go back to the caller; the details went to the
                // logs above.
                syncResult.Status = SynnStatus.Error;
                syncResult.Errors.Add(ex.Message);
            }
            return syncResult;
        }
        /// <summary>
        /// Uploads the current user's unsynced certificates one at a time through UploadCertData.
        /// On a conflict it asks the user what to do, and it records the server's timestamp on each
        /// accepted upload. Certificates flagged MissingData are left out, and the Cancel button
        /// stops the loop after the certificate in progress.
        /// </summary>
        public static async Task<SyncResult> SyncCertPostV2()
        {
            //sync post originally (pre v4) had no drill down on detail loss which means
            //it creates entire certificate anew (removing all subrecrods / docs) on every sync
            //this means it doesnt support two way sync at all. This will remain for legacy users
            //v4 version below only syncs changed certificates and supports multi device

            var syncResult = new SyncResult();
            try
            {
                LogManager.AddAction($"SyncCertPost Start");

                await SyncProgress.ShowActivityIndicator();
                await SyncProgress.SetText("Checking for updated certificate data...");
                //this is a sync that has been enabled for this certificate user
                //so first we upload our changed certificates, we dont care if its new or
                //an updated one, we handle all cases
                //this is easier as all we need is local certificate ids to pass out

                var certificates = AppSettings.Database.Table<certificate>()
                    .Where(x => x.LocalUserId == Globals.UserProfile.id &&
                    !x.IsSynced && x.MissingData == false).ToList();
                // The transaction wraps all local saves in the loop, including those made while a
                // conflict prompt waits for the user. It is committed even when the sync is
                // cancelled.
                AppSettings.Database.BeginTransaction();
                await SyncProgress.SetText("Uploading certificate data...");
                // The progress total counts every queried certificate, including any skipped
                // because no upload data could be built.
                SyncProgress.SetTotal(certificates.Count);
                SyncProgress.ShowProgressBar();
                SyncProgress.ShowCancel();

                // Current is incremented before display, so three certificates show 1/3, 2/3, then
                // 3/3.
                var Current = 0;
                var canceled = false;
                foreach (var certificate in certificates)
                {
                    SyncProgress.SetProgressOnCurrent(++Current);
                    await SyncProgress.SetText($"Uploading certificate data... {Current}/{certificates.Count}");

                    // When GetCertificateData returns null, the certificate is skipped with no
                    // error recorded, and the cancel check below does not run for it.
                    var cert = UpdateManager.GetCertificateData(certificate);//not making it automatically as we need the cert refence to set the message if it fails

                    if (cert != null)
                    { 
                        var dataResp = await DataService.UploadCertData(cert);
                        // Only a non-null result with SUCCESS status counts; its data is then cast
                        // to AppCertPostUpdateResponseDto.
                        if (dataResp is not null && dataResp.status == WSResultStatus.SUCCESS)
                        {
                            if (dataResp.data is not null)
                            {
                                bool Update = false;
                                var de = (AppCertPostUpdateResponseDto)dataResp.data;
                                // UpdateSinceLast means the server holds a newer cloud version of
                                // this certificate, so the user chooses between skipping and
                                // overwriting.
                                if (de.UpdateSinceLast)
                                {
                                    //nup, need to ask the user
                                    string result = await App.Instance.OpenPickerForResponse($"Conflict: Certificate {cert.job_no} has been updated on the cloud since you have edited it on this device. Would you like to overwrite the certificate in the cloud with your current data?", new List<string> { "Skip syncing this certificate", "Overwrite cloud data" });
                                    // The answer is compared with the option text exactly. Any
                                    // other answer, including closing the picker, skips the
                                    // certificate and leaves its LastSyncDate unchanged.
                                    if (result == "Overwrite cloud data")
                                    {
                                        //re-do the force send
                                        dataResp = await DataService.UploadCertData(cert, true);
                                        if (dataResp is not null && dataResp.status == WSResultStatus.SUCCESS && dataResp.data is not null)
                                        {
                                            // After a successful forced upload its reply replaces
                                            // the first one, so the stored timestamp comes from
                                            // the overwrite.
                                            de = (AppCertPostUpdateResponseDto)dataResp.data;
                                            Update = true;
                                        }

                                    }
                                }
                                else
                                {
                                    Update = true;
                                }
                                if (Update)
                                {
                                    // The server timestamp is parsed with DateTime.Parse and the
                                    // current culture, not the fixed layout used elsewhere in this
                                    // class, so its text has to suit the device's culture
                                    // settings.
                                    certificate.LastSyncDate = DateTime.Parse(de.ServerTimeStamp);
                                    certificate.Save(false, false);
                                }
                            }
                        }
                        else
                        {
                            // A failed upload sets SyncError, but the flag is saved only when the
                            // reply carries data. That data becomes SyncErrorMessage; when
                            // UploadCertData caught an exception, it is the exception message.
                            certificate.SyncError = true;
                            if (dataResp is not null && dataResp.data is not null)
                            {
                                certificate.SyncErrorMessage = dataResp.data.ToString();
                                certificate.Save(true, true);
                            }
                        }
                        // Cancel is checked after each processed certificate, and the flag is
                        // reset here so the next sync starts without it.
                        if (SyncProgress.CancelSyncClicked)
                        {
                            SyncProgress.CancelSyncClicked = false;
                            canceled = true;
                            break;
                        }
                    }
                }

                // The commit runs for finished and cancelled runs alike, so saves made before a
                // cancel are kept.
                AppSettings.Database.Commit();
                await SyncProgress.ShowActivityIndicator();
                await SyncProgress.SetText("Uploading certificate data complete...");
                // The flag is checked again, so a click that came after the last certificate still
                // reports Canceled.
                if (canceled || SyncProgress.CancelSyncClicked)
                {
                    syncResult.Status = SynnStatus.Canceled;
                    return syncResult;
                }
                syncResult.Status = SynnStatus.Success;
            }
            catch (Exception ex)
            {
                // Rolls back the saves made in the loop when any step throws.
                AppSettings.Database.Rollback();
                var error = ex.Message + "|" + ex.StackTrace;
                LogManager.AddAction("Exception 10");
                LogManager.AddAction(error);
                var resp = await DataService.LogError(new LogErrorModel
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    date_stamp = DateTime.Now,
                    error_details = error
                });
                syncResult.Status = SynnStatus.Error;
                syncResult.Errors.Add(ex.Message);
            }
            return syncResult;
        }

        /// <summary>
        /// posts admin data to the cloud
        /// </summary>
        /// <returns></returns>
        public static async Task<SyncResult> SyncPost()
        {
            // Sends changed admin records to AppPostUpdates and, when the reply reports success,
            // marks them synced.
            var syncResult = new SyncResult();
            try
            {
                LogManager.AddAction($"SyncPost Start");
                await SyncProgress.SetText("Sending updated admin data...");
                // Progress shows an indicator rather than a bar, since the admin upload is a
                // single request.
                await SyncProgress.ShowActivityIndicator();
                // GetAdminDataPost gives every record it puts in the dto a saved reference
                // first, so the loops below find none of those records without one.
                CheckUpdatesDto dto = await UpdateManager.GetAdminDataPost();


                //if we dont have any updates, exit early
                if (dto.Clients.Count == 0
                    && dto.Installations.Count == 0
                    && dto.RelatedCompanies.Count == 0
                    && dto.Engineers.Count == 0)
                {
                    // When all four lists in the upload are empty, no request is made and Success
                    // is returned.
                    syncResult.Status = SynnStatus.Success;
                    await SyncProgress.SetText("No admin data to send");
                    return syncResult;
                }

                //handle clients
                var clients_t = AppSettings.Database.Table<client>()
                    .Where(x => x.LocalUserId == Globals.UserProfile.id && x.IsSynced == false && x.IsLocked == false).ToList();

                // Each unsynced, unlocked client of the current user that lacks an external
                // reference gets a new GUID as its reference and is saved at once. The same step
                // follows for installations, contractors and engineers.
                foreach (var client_t in clients_t)
                {
                    if(string.IsNullOrEmpty(client_t.ExternalReference))
                    {
                        client_t.ExternalReference = Guid.NewGuid().ToString();
                        client_t.Save(false, true);
                    }
                }

                //handle installations
                var installation_t = AppSettings.Database.Table<installation>()
                    .Where(x => x.LocalUserId == Globals.UserProfile.id && x.IsSynced == false && x.IsLocked == false).ToList();


                foreach (var client_t in installation_t)
                {
                    if (string.IsNullOrEmpty(client_t.ExternalReference))
                    {
                        client_t.ExternalReference = Guid.NewGuid().ToString();
                        client_t.Save(false, true);
                    }
                }
                //handle contractors
                var contractor_t = AppSettings.Database.Table<contractor>()
                    .Where(x => x.LocalUserId == Globals.UserProfile.id && x.IsSynced == false && x.IsLocked == false).ToList();


                foreach (var client_t in contractor_t)
                {
                    if (string.IsNullOrEmpty(client_t.ExternalReference))
                    {
                        client_t.ExternalReference = Guid.NewGuid().ToString();
                        client_t.Save(false, true);
                    }
                }
                //handle engineers
                var engineer_t = AppSettings.Database.Table<engineer>()
                    .Where(x => x.LocalUserId == Globals.UserProfile.id && x.IsSynced == false && x.IsLocked == false).ToList();

                foreach (var client_t in engineer_t)
                {
                    if (string.IsNullOrEmpty(client_t.ExternalReference))
                    {
                        client_t.ExternalReference = Guid.NewGuid().ToString();
                        client_t.Save(false, true);
                    }
                }

                // The dto serialized here was built before the reference step above.
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(CheckUpdatesDto));
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                _Serializer.WriteObject(stream, dto);
                stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(stream);
                LogManager.AddAction($"Posting data to apppostupdates");
                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(DataService.ApiUrl + "AppPostUpdates"));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                // The request stream wait here is ten minutes and the reply wait five, so the
                // reply wait is the shorter one.
                asyncResult.AsyncWaitHandle.WaitOne(600000);
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //Make sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(300000);
                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream responseStream = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(CheckUpdatesDto));
                // The reply uses the same CheckUpdatesDto type as the upload, and only its Success
                // and Status are read.
                CheckUpdatesDto response = (CheckUpdatesDto)deserializer.ReadObject(responseStream);
                streamInput.Dispose();
                webResponse.Dispose();
                responseStream.Dispose();
                // The in-memory body stream is disposed as well, after the reply has been read.
                stream.Dispose();
                _Request.Abort();
                //handle response

                if (response != null && response.Success)
                {
                    //WE can update items as being synced now
                    LogManager.AddAction($"response success");

                    // Every record in the lists queried before the upload is marked synced and
                    // gets stop_delete set, including any changed while the request was running.
                    // Records of other users, locked records and records already synced are not
                    // touched.
                    foreach (client client_t in clients_t)
                    {
                        client_t.IsSynced = true;
                        client_t.stop_delete = true;
                        client_t.Save(false, true);
                    }

                    foreach (installation client_t in installation_t)
                    {
                        client_t.IsSynced = true;
                        client_t.stop_delete = true;
                        client_t.Save(false, true);
                    }

                    foreach (contractor client_t in contractor_t)
                    {
                        client_t.IsSynced = true;
                        client_t.stop_delete = true;
                        client_t.Save(false, true);
                    }

                    foreach (engineer client_t in engineer_t)
                    {
                        client_t.IsSynced = true;
                        client_t.stop_delete = true;
                        client_t.Save(false, true);
                    }
                    syncResult.Status = SynnStatus.Success;
                    await SyncProgress.SetText("Admin data sent successfully");
                    return syncResult;
                }
                else
                {
                    // UNAUTHORIZED maps to Unauthorised; other failures add a message and return
                    // Error. In both cases no record is marked synced.
                    if (response.Status == WSResultStatus2.UNAUTHORIZED)
                    {
                        LogManager.AddAction("AppGetUpdates: Unauthorised request, logout needed");
                        syncResult.Status = SynnStatus.Unauthorised;
                    }
                    else
                    {
                        LogManager.AddAction("AppGetUpdates: Unauthorised request, logout needed");
                        syncResult.Errors.Add("There was a problem uploading your admin data");
                        syncResult.Status = SynnStatus.Error;
                    }
                }
                return syncResult;
            }
            catch (Exception ex)
            {
                // The full error text is sent to the cloud, while the caller gets Error with the
                // bare message.
                var error = ex.Message + "|" + ex.StackTrace;
                LogManager.AddAction("Exception 983434");
                LogManager.AddAction(error);
                var resp = await DataService.LogError(new LogErrorModel
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    date_stamp = DateTime.Now,
                    error_details = error
                });
                syncResult.Status = SynnStatus.Error;
                syncResult.Errors.Add(ex.Message);
                return syncResult;
            }
        }
        /// <summary>
        /// one call for all services to call instead of each needing to be their own method - not used
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<WSResult> UploadData(UploadDataModel model)
        {
            // Posts an UploadDataModel to AppUploadData and returns the parsed WSResult, or null
            // on any exception.
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(UploadDataModel));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();
                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppUploadData";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                // Both waits here are five minutes.
                asyncResult.AsyncWaitHandle.WaitOne(300000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //Make sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(300000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(WSResult));
                WSResult response = (WSResult)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                return response;
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// Posts JSON text the caller has already built. The optional query is appended right after
        /// the action name, so method X with query ?id=5 calls ApiUrl + X?id=5. The reply is read
        /// as a WSResponse but returned typed as object, and any exception gives null.
        /// </summary>
        private static async Task<object> PostDataFromService(string method, string json, string query = "")
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(DataService.ApiUrl + method + query));
                request.ContentType = "application/json";
                request.Method = "POST";

                var asyncResult = request.BeginGetRequestStream(null, null);
                // Short 30 second waits, as for the account calls.
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                var streamInput = request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                var buffer = System.Text.Encoding.UTF8.GetBytes(json);

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //Make sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response
                var asynchronousResult = request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                var webResponse = (HttpWebResponse)request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(WSResponse));
                // The caller has to cast the returned object back to WSResponse.
                var response = (WSResponse)deserializer.ReadObject(streamResponse);
                return response;
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// downloads certificate data model
        /// </summary>
        /// <param name="ExternalReference"></param>
        /// <returns></returns>
        public static async Task<WSResult> DownloadCertData(string ExternalReference, bool copyAdminData = false)
        {
            // The result is created up front and filled on every path before it is returned.
            WSResult result = new WSResult();
            // An empty reference is answered with EMPTY and a message, without contacting the
            // server.
            if (string.IsNullOrEmpty(ExternalReference))
            {
                result.status = WSResultStatus.EMPTY;
                result.data = "External Reference is empty";
                return result;
            }

            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(AppCertGetDto));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();

                // Admin data is requested only when the caller passes true.
                AppCertGetDto dto = new AppCertGetDto
                {
                    ApiKey = AppSettings.GetSetting("access_key"),
                    CertificateExternalReference = ExternalReference,
                    IncludeAdminData = copyAdminData
                };
                _Serializer.WriteObject(_Stream, dto);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppCertGet";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                // Both waits here are five minutes, for certificate-sized replies.
                asyncResult.AsyncWaitHandle.WaitOne(300000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(300000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                //create reader later so we can handle null
                Stream responseStream = webResponse.GetResponseStream();

                // The reply is copied into memory and rewound before deserializing, as in the sync
                // downloads.
                MemoryStream stream = new MemoryStream();
                responseStream.CopyTo(stream);
                stream.Position = 0;
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(AppCertGetResponseDto));
                AppCertGetResponseDto response = (AppCertGetResponseDto)deserializer.ReadObject(stream);
                streamInput.Dispose();
                webResponse.Dispose();
                stream.Dispose();

                _Request.Abort();
                // A reply that deserializes to null is replaced by an object marked unsuccessful,
                // and status is OK on both branches, so callers need to inspect the returned
                // object itself.
                result.data = response is null ? new AppCertGetResponseDto { Success = false, Status = WSResultStatus.ERROR } : response;
                result.status = WSResultStatus.OK;
            }
            catch (Exception ex)
            {
                var error = ex.Message + "|" + ex.StackTrace;
                LogManager.AddAction("Exception 56835583");
                LogManager.AddAction(error);
                var resp = await DataService.LogError(new LogErrorModel
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    date_stamp = DateTime.Now,
                    error_details = error
                });
                // On error, data holds the message string instead of a DTO, so callers must check
                // status before casting data.
                result.status = WSResultStatus.ERROR;
                result.data = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// confirms and accepts transfer of a certificate
        /// </summary>
        /// <param name="References"></param>
        /// <returns></returns>
        public static async Task<WSResult> ConfirmCertData(List<string> References)
        {
            // Confirms receipt of one or more downloaded certificates for this device.
            WSResult result = new WSResult();
            // An empty list returns EMPTY without a request; a null list throws from Any before
            // the try block and reaches the caller.
            if (!References.Any())
            {
                result.status = WSResultStatus.EMPTY;
                result.data = "External References is empty";
                return result;
            }

            try
            {
                // The request is made up of the references, this device's id and the access key.
                AppCertConfirmDto dto = new AppCertConfirmDto();
                dto.CertificateExternalReferences = References;
                dto.DeviceId = Globals.DeviceId;
                dto.ApiKey = AppSettings.GetSetting("access_key");
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(AppCertConfirmDto));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();


                _Serializer.WriteObject(_Stream, dto);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                // The confirmation goes to AppCertConfirm with the usual five-minute waits below.
                string urlAddress = DataService.ApiUrl + "AppCertConfirm";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(300000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(300000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                //create reader later so we can handle null
                Stream responseStream = webResponse.GetResponseStream();

                MemoryStream stream = new MemoryStream();
                responseStream.CopyTo(stream);
                stream.Position = 0;
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(AppCertConfirmResponseDto));
                AppCertConfirmResponseDto response = (AppCertConfirmResponseDto)deserializer.ReadObject(stream);
                streamInput.Dispose();
                webResponse.Dispose();
                stream.Dispose();

                _Request.Abort();
                // A null reply is handled the same way as in DownloadCertData: an unsuccessful
                // object, with status OK.
                result.data = response is null ? new AppCertConfirmResponseDto { Success = false, Status = WSResultStatus.ERROR } : response;
                result.status = WSResultStatus.OK;
            }
            catch (Exception ex)
            {
                var error = ex.Message + "|" + ex.StackTrace;
                LogManager.AddAction("Exception 56835583");
                LogManager.AddAction(error);
                var resp = await DataService.LogError(new LogErrorModel
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    date_stamp = DateTime.Now,
                    error_details = error
                });
                result.status = WSResultStatus.ERROR;
                result.data = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// uploads a certificate data model to the cloud
        /// </summary>
        /// <param name="cert"></param>
        /// <returns></returns>
        public static async Task<WSResult> UploadCertData(CertificateDto cert, bool force = false)
        {
            // Sends one certificate to the cloud.
            WSResult syncResult = new WSResult();
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(AppCertPostUpdateDto));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();
                // Force false is the normal upload; SyncCertPostV2 sends true only after the user
                // has chosen to overwrite the cloud copy.
                AppCertPostUpdateDto dto = new AppCertPostUpdateDto
                {
                    Certificate = cert,
                    access_key = AppSettings.GetSetting("access_key"),
                    DeviceId = Globals.DeviceId,
                    Force = force
                };
                _Serializer.WriteObject(_Stream, dto);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                LogManager.AddAction($"Post data to apppostcertupdates");
                // The action here is AppCertPostUpdate, singular, distinct from AppPostCertUpdates
                // used by SyncCertPost.
                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(DataService.ApiUrl + "AppCertPostUpdate"));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                // Ten-minute waits, the same as the bulk upload.
                asyncResult.AsyncWaitHandle.WaitOne(600000);
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);

                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(600000);
                // get the response
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream responseStream = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(AppCertPostUpdateResponseDto));
                AppCertPostUpdateResponseDto response = (AppCertPostUpdateResponseDto)deserializer.ReadObject(responseStream);
                
                // On success only data is set; status keeps the value a new WSResult starts with,
                // and SyncCertPostV2 compares that status with SUCCESS.
                syncResult.data = response;
            }
            catch (Exception ex)
            {
                var error = ex.Message + "|" + ex.StackTrace;
                LogManager.AddAction("Exception 10");
                LogManager.AddAction(error);
                var resp = await DataService.LogError(new LogErrorModel
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    date_stamp = DateTime.Now,
                    error_details = error
                });
                // On failure status is ERROR, and data carries the exception message that
                // SyncCertPostV2 stores as SyncErrorMessage.
                syncResult.status = WSResultStatus.ERROR;
                syncResult.data = ex.Message;
            }
            return syncResult;
        }


        /// <summary>
        /// login
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<LoginResponseModel> Login(LoginModel model)
        {
            // Posts credentials to AppLogin and returns the parsed reply; any failure gives null,
            // with nothing logged.
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(LoginModel));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();

                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppLogin";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                // Account calls keep the 30 second waits.
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(LoginResponseModel));
                LoginResponseModel response = (LoginResponseModel)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                return response;
            }
            catch (Exception)
            {
            }
            // A null result covers network, server and parsing failures alike.
            return null;
        }
        /// <summary>
        /// forceLogin
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<LoginResponseModel> ForceLogin(LoginModel model)
        {
            // Sends the same LoginModel as Login, but to AppForceLogin; failures also give null.
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(LoginModel));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();

                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppForceLogin";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(LoginResponseModel));
                LoginResponseModel response = (LoginResponseModel)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                return response;
            }
            catch
            {

            }

            return null;
        }
        /// <summary>
        /// register
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<RegisterResponseModel> Register(RegisterModel model)
        {
            // Posts a registration to AppRegister and returns the reply, or null on any exception.
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(RegisterModel));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();

                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppRegister";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());
                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(RegisterResponseModel));
                RegisterResponseModel response = (RegisterResponseModel)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                return response;
            }
            catch
            {

            }

            return null;
        }
        /// <summary>
        /// deleteaccount
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<WSResult> DeleteAccount(LogoutModel model)
        {
            // Account deletion sends a LogoutModel, the same request type as Logout, to
            // AppDeleteAccount.
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(LogoutModel));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();

                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppDeleteAccount";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(WSResult));
                WSResult response = (WSResult)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                return response;
            }
            catch
            {

            }

            return null;
        }
        /// <summary>
        /// logout
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<WSResult> Logout(LogoutModel model)
        {
            // Posts a LogoutModel to AppLogout and returns the parsed WSResult, or null on any
            // exception.
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(LogoutModel));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();

                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppLogout";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(WSResult));
                WSResult response = (WSResult)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                return response;
            }
            catch
            {

            }

            return null;
        }

        /// <summary>
        /// check in
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<CheckinResponseModel> CheckIn(CheckinModel model)
        {
            // Posts a check-in model to AppCheckin and returns the parsed reply, or null on any
            // exception.
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(CheckinModel));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();

                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppCheckin";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                System.IO.Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(CheckinResponseModel));
                CheckinResponseModel response = (CheckinResponseModel)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                return response;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// checks if there is a connection
        /// </summary>
        /// <returns></returns>
        public static bool CheckConnection()
        {
            // True only when the platform reports full Internet access; Local,
            // ConstrainedInternet, None and Unknown all give false. It reads the device state only
            // and sends no request.
            return Microsoft.Maui.Networking.Connectivity.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet;
        }

        /// <summary>
        /// log an error to the cloud
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<bool> LogError(LogErrorModel model)
        {
            // Every catch block in this class that reports to the cloud calls this method. Its own
            // failures are written only to the local action log and return false, never passed
            // back into LogError, so a failing server cannot start a loop.
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(LogErrorModel));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();

                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                // Errors go to the same ApiUrl as the data that failed, so they are reported to
                // whichever server ApiUrl points at.
                string urlAddress = DataService.ApiUrl + "AppLogError";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                // The reply body is a bare JSON true or false, not a wrapper object.
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(bool));
                bool response = (bool)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                // Returns the server's answer, so false can mean either a refusal or a local
                // failure.
                return response;
            }
            catch (Exception e)
            {
                // Only the message is logged locally; nothing is rethrown to the calling catch
                // block.
                LogManager.AddAction(e.Message);
            }
            return false;
        }
        /// <summary>
        /// change password
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<ChangePasswordResponseModel> ChangePassword(ChangePasswordModel model)
        {
            // Posts a password change to AppChangePassword and returns the reply, or null on any
            // exception.
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(ChangePasswordModel));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();

                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppChangePassword";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(ChangePasswordResponseModel));
                ChangePasswordResponseModel response = (ChangePasswordResponseModel)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                return response;
            }
            catch
            {

            }

            return null;
        }
        /// <summary>
        /// forgot password
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static async Task<ForgotPasswordResponseModel> ForgotPassword(ForgotPasswordModel model)
        {
            // Posts a forgotten-password request to AppForgotPassword and returns the reply, or
            // null on any exception.
            try
            {
                DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(ForgotPasswordModel));
                System.IO.MemoryStream _Stream = new System.IO.MemoryStream();

                _Serializer.WriteObject(_Stream, model);
                _Stream.Position = 0;
                System.IO.StreamReader _Reader = new System.IO.StreamReader(_Stream);
                string urlAddress = DataService.ApiUrl + "AppForgotPassword";

                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(new Uri(urlAddress));
                _Request.ContentType = "application/json";
                _Request.Method = "POST";

                IAsyncResult asyncResult = _Request.BeginGetRequestStream(null, null);
                asyncResult.AsyncWaitHandle.WaitOne(30000);
                // get the stream object that holds request stream.  
                System.IO.Stream streamInput = _Request.EndGetRequestStream(asyncResult);
                // convert string to byte array
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(_Reader.ReadToEnd());

                // write to stream  
                await streamInput.WriteAsync(buffer, 0, buffer.Length);
                //MAke sure we write everything to stream.
                await streamInput.FlushAsync();
                // do something with response  
                IAsyncResult asynchronousResult = _Request.BeginGetResponse(null, null);
                asynchronousResult.AsyncWaitHandle.WaitOne(30000);

                // get the response  
                HttpWebResponse webResponse = (HttpWebResponse)_Request.EndGetResponse(asynchronousResult);
                Stream streamResponse = webResponse.GetResponseStream();
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(ForgotPasswordResponseModel));
                ForgotPasswordResponseModel response = (ForgotPasswordResponseModel)deserializer.ReadObject(streamResponse);
                streamInput.Dispose();
                webResponse.Dispose();
                streamResponse.Dispose();
                return response;
            }
            catch
            {

            }

            return null;
        }
    }
}
