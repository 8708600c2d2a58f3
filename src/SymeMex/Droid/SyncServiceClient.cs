namespace SymeMex.Droid {

    [Android.Runtime.PreserveAttribute(AllMembers=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SyncServiceClient : Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>, WebServiceSurveysSoap {
        
        public SyncServiceClient(string strAddress) : 
                this(CreateDefaultBinding(), new System.ServiceModel.EndpointAddress(strAddress)) {
        }
        
        public SyncServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        private GetSurveysAvailableResponse GetSurveysAvailable(GetSurveysAvailableRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/GetSurveysAvailable";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<GetSurveysAvailableRequest, GetSurveysAvailableResponse>(invokeInfo, request);
        }
        
        public ServiceFileDetails[] GetSurveysAvailable(string PDAuser, string Username, string Password, out bool LoginSuccess) {
            GetSurveysAvailableRequest request = new GetSurveysAvailableRequest(PDAuser, Username, Password);
            GetSurveysAvailableResponse inValue = GetSurveysAvailable(request);
            LoginSuccess = inValue.@LoginSuccess;
            return inValue.GetSurveysAvailableResult;
        }
        
        private GetSurveysAvailable2Response GetSurveysAvailable2(GetSurveysAvailable2Request request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/GetSurveysAvailable2";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<GetSurveysAvailable2Request, GetSurveysAvailable2Response>(invokeInfo, request);
        }
        
        public int GetSurveysAvailable2(string PDAuser, string Username, string Password, out NewServiceFileDetails[] filedetails) {
            GetSurveysAvailable2Request request = new GetSurveysAvailable2Request(PDAuser, Username, Password);
            GetSurveysAvailable2Response inValue = GetSurveysAvailable2(request);
            filedetails = inValue.filedetails;
            return inValue.GetSurveysAvailable2Result;
        }
        
        private GetSurveysAvailableTypeResponse GetSurveysAvailableType(GetSurveysAvailableTypeRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/GetSurveysAvailableType";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<GetSurveysAvailableTypeRequest, GetSurveysAvailableTypeResponse>(invokeInfo, request);
        }

        public ServiceFileDetails[] GetSurveysAvailableType(string PDAuser, string Username, string Password, int SurveyType, out bool LoginSuccess) {
            GetSurveysAvailableTypeRequest request = new GetSurveysAvailableTypeRequest(PDAuser, Username, Password, SurveyType);
            GetSurveysAvailableTypeResponse inValue = GetSurveysAvailableType(request);
            LoginSuccess = inValue.@LoginSuccess;
            return inValue.GetSurveysAvailableTypeResult;
        }
        
        private GetSurveysAvailableType2Response GetSurveysAvailableType2(GetSurveysAvailableType2Request request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/GetSurveysAvailableType2";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<GetSurveysAvailableType2Request, GetSurveysAvailableType2Response>(invokeInfo, request);
        }
        
        public int GetSurveysAvailableType2(string PDAuser, string Username, string Password, int SurveyType, out NewServiceFileDetails[] filedetails) {
            GetSurveysAvailableType2Request request = new GetSurveysAvailableType2Request(PDAuser, Username, Password, SurveyType);
            GetSurveysAvailableType2Response inValue = GetSurveysAvailableType2(request);
            filedetails = inValue.filedetails;
            return inValue.GetSurveysAvailableType2Result;
        }
        
        private GetSurveyResponse GetSurvey(GetSurveyRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/GetSurvey";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<GetSurveyRequest, GetSurveyResponse>(invokeInfo, request);
        }
        
        public byte[] GetSurvey(string PDAuser, string Username, string Password, string Folder, string ZipName, out bool LoginSuccess) {
            GetSurveyRequest request = new GetSurveyRequest(PDAuser, Username, Password, Folder, ZipName);
            GetSurveyResponse inValue = GetSurvey(request);
            LoginSuccess = inValue.@LoginSuccess;
            return inValue.GetSurveyResult;
        }
        
        private GetSurvey2Response GetSurvey2(GetSurvey2Request request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/GetSurvey2";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<GetSurvey2Request, GetSurvey2Response>(invokeInfo, request);
        }
        
        public int GetSurvey2(string PDAuser, string Username, string Password, string Folder, out byte[] bfile) {
            GetSurvey2Request request = new GetSurvey2Request(PDAuser, Username, Password, Folder);
            GetSurvey2Response inValue = GetSurvey2(request);
            bfile = inValue.bfile;
            return inValue.GetSurvey2Result;
        }
        
        private GetSurveySectionResponse GetSurveySection(GetSurveySectionRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/GetSurveySection";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<GetSurveySectionRequest, GetSurveySectionResponse>(invokeInfo, request);
        }
        
        public byte[] GetSurveySection(string PDAuser, string Username, string Password, string Folder, string ZipName, string Version, int Start, int Length, out bool LoginSuccess) {
            GetSurveySectionRequest request = new GetSurveySectionRequest(PDAuser, Username, Password, Folder, ZipName, Version, Start, Length);
            GetSurveySectionResponse inValue = GetSurveySection(request);
            LoginSuccess = inValue.@LoginSuccess;
            return inValue.GetSurveySectionResult;
        }
        
        private GetSurveySection2Response GetSurveySection2(GetSurveySection2Request request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/GetSurveySection2";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<GetSurveySection2Request, GetSurveySection2Response>(invokeInfo, request);
        }
        
        public int GetSurveySection2(string PDAuser, string Username, string Password, string Folder, string Version, int Start, int Length, out byte[] bfile) {
            GetSurveySection2Request request = new GetSurveySection2Request(PDAuser, Username, Password, Folder, Version, Start, Length);
            GetSurveySection2Response inValue = GetSurveySection2(request);
            bfile = inValue.bfile;
            return inValue.GetSurveySection2Result;
        }
        
        private UploadResultsResponse UploadResults(UploadResultsRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/UploadResults";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<UploadResultsRequest, UploadResultsResponse>(invokeInfo, request);
        }
        
        public bool UploadResults(string PDAuser, string Username, string Password, string Folder, string ZipName, byte[] contents, out bool LoginSuccess) {
            UploadResultsRequest request = new UploadResultsRequest(PDAuser, Username, Password, Folder, ZipName, contents);
            UploadResultsResponse inValue = UploadResults(request);
            LoginSuccess = inValue.@LoginSuccess;
            return inValue.UploadResultsResult;
        }
        
        private UploadResultsDeviceId2Response UploadResultsDeviceId2(UploadResultsDeviceId2Request request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/UploadResultsDeviceId2";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<UploadResultsDeviceId2Request, UploadResultsDeviceId2Response>(invokeInfo, request);
        }
        
        public int UploadResultsDeviceId2(string PDAuser, string Username, string Password, string DeviceId, string Folder, byte[] contents) {
            UploadResultsDeviceId2Request request = new UploadResultsDeviceId2Request(PDAuser, Username, Password, DeviceId, Folder, contents);
            UploadResultsDeviceId2Response inValue = UploadResultsDeviceId2(request);
            return inValue.UploadResultsDeviceId2Result;
        }
        
        private UploadAttachItResponse UploadAttachIt(UploadAttachItRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/UploadAttachIt";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<UploadAttachItRequest, UploadAttachItResponse>(invokeInfo, request);
        }
        
        public int UploadAttachIt(string PDAuser, string Username, string Password, string DeviceId, string Folder, string SurveyId, int nType, byte[] contents) {
            UploadAttachItRequest request = new UploadAttachItRequest(PDAuser, Username, Password, DeviceId, Folder, SurveyId, nType, contents);
            UploadAttachItResponse inValue = UploadAttachIt(request);
            return inValue.UploadAttachItResult;
        }
        
        private GetEncryptionKeyResponse GetEncryptionKey(GetEncryptionKeyRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/GetEncryptionKey";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<GetEncryptionKeyRequest, GetEncryptionKeyResponse>(invokeInfo, request);
        }
        
        public int GetEncryptionKey(string PDAuser, string Username, string Password, out string Serial, out string PublicKey) {
            GetEncryptionKeyRequest request = new GetEncryptionKeyRequest(PDAuser, Username, Password);
            GetEncryptionKeyResponse inValue = GetEncryptionKey(request);
            Serial = inValue.Serial;
            PublicKey = inValue.PublicKey;
            return inValue.GetEncryptionKeyResult;
        }
        
        private IntGetEncryptionKeyResponse IntGetEncryptionKey(IntGetEncryptionKeyRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/IntGetEncryptionKey";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<IntGetEncryptionKeyRequest, IntGetEncryptionKeyResponse>(invokeInfo, request);
        }
        
        public int IntGetEncryptionKey(string Username, string EncryptedPassword, out string Serial, out string PublicKey) {
            IntGetEncryptionKeyRequest request = new IntGetEncryptionKeyRequest(Username, EncryptedPassword);
            IntGetEncryptionKeyResponse inValue = IntGetEncryptionKey(request);
            Serial = inValue.Serial;
            PublicKey = inValue.PublicKey;
            return inValue.IntGetEncryptionKeyResult;
        }
        
        private IntUserLoginResponse IntUserLogin(IntUserLoginRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/IntUserLogin";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<IntUserLoginRequest, IntUserLoginResponse>(invokeInfo, request);
        }
        
        public bool IntUserLogin(string Username, string EncryptedPassword, string DeviceId, bool ForceLogin, out int ErrorCode, out string Message) {
            IntUserLoginRequest request = new IntUserLoginRequest(Username, EncryptedPassword, DeviceId, ForceLogin);
            IntUserLoginResponse inValue = IntUserLogin(request);
            ErrorCode = inValue.ErrorCode;
            Message = inValue.Message;
            return inValue.Result;
        }
        
        private IntUserLogoutResponse IntUserLogout(IntUserLogoutRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/IntUserLogout";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<IntUserLogoutRequest, IntUserLogoutResponse>(invokeInfo, request);
        }
        
        public bool IntUserLogout(string Username, string EncryptedPassword, string DeviceId, out int ErrorCode) {
            IntUserLogoutRequest request = new IntUserLogoutRequest(Username, EncryptedPassword, DeviceId);
            IntUserLogoutResponse inValue = IntUserLogout(request);
            ErrorCode = inValue.ErrorCode;
            return inValue.Result;
        }
        
        private IntGetSurveysAvailableResponse IntGetSurveysAvailable(IntGetSurveysAvailableRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/IntGetSurveysAvailable";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<IntGetSurveysAvailableRequest, IntGetSurveysAvailableResponse>(invokeInfo, request);
        }
        
        public int IntGetSurveysAvailable(string Username, string EncryptedPassword, string DeviceId, out SurveyInfo[] filedetails) {
            IntGetSurveysAvailableRequest request = new IntGetSurveysAvailableRequest(Username, EncryptedPassword, DeviceId);
            IntGetSurveysAvailableResponse inValue = IntGetSurveysAvailable(request);
            filedetails = inValue.filedetails;
            return inValue.ErrorCode;
        }
        
        private GetCapabilitiesResponse GetCapabilities(GetCapabilitiesRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/GetCapabilities";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<GetCapabilitiesRequest, GetCapabilitiesResponse>(invokeInfo, request);
        }
        
        private IntUploadResultsResponse IntUploadResults(IntUploadResultsRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/IntUploadResults";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<IntUploadResultsRequest, IntUploadResultsResponse>(invokeInfo, request);
        }

        public bool IntUploadResults(string Username, string EncryptedPassword, string DeviceId, string SurveyGUI, int WebHostVersion, byte[] data, out int ErrorCode) {
            IntUploadResultsRequest request = new IntUploadResultsRequest(Username, EncryptedPassword, DeviceId, SurveyGUI, WebHostVersion, data);
            IntUploadResultsResponse inValue = IntUploadResults(request);
            ErrorCode = inValue.ErrorCode;
            return inValue.Result;
        }
        
        private IntUploadResultsWithMetaDataResponse IntUploadResultsWithMetaData(IntUploadResultsWithMetaDataRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/IntUploadResultsWithMetaData";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<IntUploadResultsWithMetaDataRequest, IntUploadResultsWithMetaDataResponse>(invokeInfo, request);
        }
        
        public bool IntUploadResultsWithMetaData(string Username, string EncryptedPassword, string UploadId, string DeviceId, string SurveyGUI, int WebHostVersion, byte[] data, string MetaData, int chunk, int numchunks, out int ErrorCode) {
            IntUploadResultsWithMetaDataRequest request = new IntUploadResultsWithMetaDataRequest(Username, EncryptedPassword, UploadId, DeviceId, SurveyGUI, WebHostVersion, data, MetaData, chunk, numchunks);
            IntUploadResultsWithMetaDataResponse inValue = IntUploadResultsWithMetaData(request);
            ErrorCode = inValue.ErrorCode;
            return inValue.Result;
        }

        public void GetCapabilities(out CyveNex.WebServices.ServerCapability[] capabilities, out int errorCode) {
            GetCapabilitiesRequest request = new GetCapabilitiesRequest();
            GetCapabilitiesResponse inValue = GetCapabilities(request);
            errorCode = inValue.ErrorCode;
            capabilities = inValue.capabilities;
        }

        private IntGetSurveyResponse IntGetSurvey(IntGetSurveyRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/IntGetSurvey";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<IntGetSurveyRequest, IntGetSurveyResponse>(invokeInfo, request);
        }
        
        public int IntGetSurvey(string Username, string Password, string Folder, string ServerPath, string ZipName, int WebHostVersion, out byte[] bfile) {
            IntGetSurveyRequest request = new IntGetSurveyRequest(Username, Password, Folder, ServerPath, ZipName, WebHostVersion);
            IntGetSurveyResponse inValue = IntGetSurvey(request);
            bfile = inValue.bfile;
            return inValue.IntGetSurveyResult;
        }
        
        private IntGetSurveySectionResponse IntGetSurveySection(IntGetSurveySectionRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/IntGetSurveySection";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<IntGetSurveySectionRequest, IntGetSurveySectionResponse>(invokeInfo, request);
        }
        
        public int IntGetSurveySection(string Username, string Password, string Folder, string ServerPath, string ZipName, int WebHostVersion, string Version, int Start, int Length, out byte[] bfile) {
            IntGetSurveySectionRequest request = new IntGetSurveySectionRequest(Username, Password, Folder, ServerPath, ZipName, WebHostVersion, Version, Start, Length);
            IntGetSurveySectionResponse inValue = IntGetSurveySection(request);
            bfile = inValue.bfile;
            return inValue.IntGetSurveySectionResult;
        }
        
        public void ResultsFileDelete(System.Guid uploadGuid, string DeviceId) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            ResultsFileDeleteRequest request = new ResultsFileDeleteRequest(uploadGuid, DeviceId);
            invokeInfo.Action = "http://www.talvefen.com/ResultsFileDelete";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = false;
            base.Invoke<ResultsFileDeleteRequest>(invokeInfo, request);
        }
        
        private IntGetMissingResultSectionsResponse IntGetMissingResultSections(IntGetMissingResultSectionsRequest request) {
            Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<WebServiceSurveysSoap>.CFInvokeInfo();
            invokeInfo.Action = "http://www.talvefen.com/IntGetMissingResultSections";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "*";
            invokeInfo.ResponseIsWrapped = true;
            return base.Invoke<IntGetMissingResultSectionsRequest, IntGetMissingResultSectionsResponse>(invokeInfo, request);
        }
        
        public bool IntGetMissingResultSections(string Folder, string ResponseId, int filesize, int SectionsCount, out int[] MissingSections, out int ErrorCode) {
            IntGetMissingResultSectionsRequest request = new IntGetMissingResultSectionsRequest(Folder, ResponseId, filesize, SectionsCount);
            IntGetMissingResultSectionsResponse inValue = IntGetMissingResultSections(request);
            MissingSections = inValue.MissingSections;
            ErrorCode = inValue.ErrorCode;
            return inValue.IntGetMissingResultSectionsResult;
        }

        public static System.ServiceModel.Channels.Binding CreateDefaultBinding() {
            System.ServiceModel.Channels.CustomBinding result = new System.ServiceModel.Channels.CustomBinding();
            result.Elements.Add(new System.ServiceModel.Channels.TextMessageEncodingBindingElement(System.ServiceModel.Channels.MessageVersion.Soap11, System.Text.Encoding.UTF8));
            System.ServiceModel.Channels.HttpTransportBindingElement transport = new System.ServiceModel.Channels.HttpsTransportBindingElement();
            transport.MaxBufferPoolSize = ((long)(200000));
            transport.MaxBufferSize = 200000;
            transport.MaxReceivedMessageSize = ((long)(200000));
            transport.TransferMode = System.ServiceModel.TransferMode.Buffered;
            result.Elements.Add(transport);
            return result;
        }
    }
}
