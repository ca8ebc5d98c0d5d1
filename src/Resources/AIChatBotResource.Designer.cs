namespace SeldeLia.DevKit.AIChatBot.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AIChatBotResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AIChatBotResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SeldeLia.DevKit.AIChatBot.Resources.AIChatBotResource", typeof(AIChatBotResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Access {
            get {
                return ResourceManager.GetString("Access", resourceCulture);
            }
        }
        
        public static string Access_Control_And_Security {
            get {
                return ResourceManager.GetString("Access_Control_And_Security", resourceCulture);
            }
        }
        
        public static string Access_Status {
            get {
                return ResourceManager.GetString("Access_Status", resourceCulture);
            }
        }
        
        public static string AccessControl {
            get {
                return ResourceManager.GetString("AccessControl", resourceCulture);
            }
        }
        
        public static string AccessStatus_Active {
            get {
                return ResourceManager.GetString("AccessStatus_Active", resourceCulture);
            }
        }
        
        public static string AccessStatus_Inactive {
            get {
                return ResourceManager.GetString("AccessStatus_Inactive", resourceCulture);
            }
        }
        
        public static string AccessStatus_NoUiInteraction {
            get {
                return ResourceManager.GetString("AccessStatus_NoUiInteraction", resourceCulture);
            }
        }
        
        public static string Active {
            get {
                return ResourceManager.GetString("Active", resourceCulture);
            }
        }
        
        public static string Activity_Logs {
            get {
                return ResourceManager.GetString("Activity_Logs", resourceCulture);
            }
        }
        
        public static string Add_Document {
            get {
                return ResourceManager.GetString("Add_Document", resourceCulture);
            }
        }
        
        public static string AI_Image_Generation_Failed {
            get {
                return ResourceManager.GetString("AI_Image_Generation_Failed", resourceCulture);
            }
        }
        
        public static string AI_Response_Failed {
            get {
                return ResourceManager.GetString("AI_Response_Failed", resourceCulture);
            }
        }
        
        public static string All_Bots {
            get {
                return ResourceManager.GetString("All_Bots", resourceCulture);
            }
        }
        
        public static string All_TransactionTypes {
            get {
                return ResourceManager.GetString("All_TransactionTypes", resourceCulture);
            }
        }
        
        public static string Amount {
            get {
                return ResourceManager.GetString("Amount", resourceCulture);
            }
        }
        
        public static string ApiKey {
            get {
                return ResourceManager.GetString("ApiKey", resourceCulture);
            }
        }
        
        public static string AssignedToWidget {
            get {
                return ResourceManager.GetString("AssignedToWidget", resourceCulture);
            }
        }
        
        public static string AssistantIntro_Prompt_Template {
            get {
                return ResourceManager.GetString("AssistantIntro_Prompt_Template", resourceCulture);
            }
        }
        
        public static string Attachments {
            get {
                return ResourceManager.GetString("Attachments", resourceCulture);
            }
        }
        
        public static string Authentication_Is_Required {
            get {
                return ResourceManager.GetString("Authentication_Is_Required", resourceCulture);
            }
        }
        
        public static string Authentication_Is_Required_Alert {
            get {
                return ResourceManager.GetString("Authentication_Is_Required_Alert", resourceCulture);
            }
        }
        
        public static string Basic_Information {
            get {
                return ResourceManager.GetString("Basic_Information", resourceCulture);
            }
        }
        
        public static string BasicInformation {
            get {
                return ResourceManager.GetString("BasicInformation", resourceCulture);
            }
        }
        
        public static string Bot {
            get {
                return ResourceManager.GetString("Bot", resourceCulture);
            }
        }
        
        public static string Bot_Default_Message {
            get {
                return ResourceManager.GetString("Bot_Default_Message", resourceCulture);
            }
        }
        
        public static string Bot_Is_Not_Active {
            get {
                return ResourceManager.GetString("Bot_Is_Not_Active", resourceCulture);
            }
        }
        
        public static string Bot_Not_Found_Alert {
            get {
                return ResourceManager.GetString("Bot_Not_Found_Alert", resourceCulture);
            }
        }
        
        public static string Bot_Prompts_Management {
            get {
                return ResourceManager.GetString("Bot_Prompts_Management", resourceCulture);
            }
        }
        
        public static string Bot_Statistics {
            get {
                return ResourceManager.GetString("Bot_Statistics", resourceCulture);
            }
        }
        
        public static string Bot1 {
            get {
                return ResourceManager.GetString("Bot1", resourceCulture);
            }
        }
        
        public static string BotId {
            get {
                return ResourceManager.GetString("BotId", resourceCulture);
            }
        }
        
        public static string Bots {
            get {
                return ResourceManager.GetString("Bots", resourceCulture);
            }
        }
        
        public static string BotType {
            get {
                return ResourceManager.GetString("BotType", resourceCulture);
            }
        }
        
        public static string BotType_ImageGeneration {
            get {
                return ResourceManager.GetString("BotType_ImageGeneration", resourceCulture);
            }
        }
        
        public static string BotType_TextGeneration {
            get {
                return ResourceManager.GetString("BotType_TextGeneration", resourceCulture);
            }
        }
        
        public static string Buy_Credits {
            get {
                return ResourceManager.GetString("Buy_Credits", resourceCulture);
            }
        }
        
        public static string Chat {
            get {
                return ResourceManager.GetString("Chat", resourceCulture);
            }
        }
        
        public static string Chat_Created {
            get {
                return ResourceManager.GetString("Chat_Created", resourceCulture);
            }
        }
        
        public static string Chat_Details {
            get {
                return ResourceManager.GetString("Chat_Details", resourceCulture);
            }
        }
        
        public static string Chat_Duration {
            get {
                return ResourceManager.GetString("Chat_Duration", resourceCulture);
            }
        }
        
        public static string Chat_Information {
            get {
                return ResourceManager.GetString("Chat_Information", resourceCulture);
            }
        }
        
        public static string Chat_Review_Disabled {
            get {
                return ResourceManager.GetString("Chat_Review_Disabled", resourceCulture);
            }
        }
        
        public static string Chat_Session {
            get {
                return ResourceManager.GetString("Chat_Session", resourceCulture);
            }
        }
        
        public static string Chat_Sessions_Created {
            get {
                return ResourceManager.GetString("Chat_Sessions_Created", resourceCulture);
            }
        }
        
        public static string Chat_Statistics {
            get {
                return ResourceManager.GetString("Chat_Statistics", resourceCulture);
            }
        }
        
        public static string Chat_With {
            get {
                return ResourceManager.GetString("Chat_With", resourceCulture);
            }
        }
        
        public static string Chat1 {
            get {
                return ResourceManager.GetString("Chat1", resourceCulture);
            }
        }
        
        public static string ChatId {
            get {
                return ResourceManager.GetString("ChatId", resourceCulture);
            }
        }
        
        public static string ChatReviewIsNotAllow {
            get {
                return ResourceManager.GetString("ChatReviewIsNotAllow", resourceCulture);
            }
        }
        
        public static string Chats {
            get {
                return ResourceManager.GetString("Chats", resourceCulture);
            }
        }
        
        public static string Chats1 {
            get {
                return ResourceManager.GetString("Chats1", resourceCulture);
            }
        }
        
        public static string ChatsCount {
            get {
                return ResourceManager.GetString("ChatsCount", resourceCulture);
            }
        }
        
        public static string Choose_File {
            get {
                return ResourceManager.GetString("Choose_File", resourceCulture);
            }
        }
        
        public static string ChunkCount {
            get {
                return ResourceManager.GetString("ChunkCount", resourceCulture);
            }
        }
        
        public static string ChunkSize {
            get {
                return ResourceManager.GetString("ChunkSize", resourceCulture);
            }
        }
        
        public static string ChunkSizeInTokens {
            get {
                return ResourceManager.GetString("ChunkSizeInTokens", resourceCulture);
            }
        }
        
        public static string Coding_Prompt_Template {
            get {
                return ResourceManager.GetString("Coding_Prompt_Template", resourceCulture);
            }
        }
        
        public static string Content {
            get {
                return ResourceManager.GetString("Content", resourceCulture);
            }
        }
        
        public static string Create_Bot {
            get {
                return ResourceManager.GetString("Create_Bot", resourceCulture);
            }
        }
        
        public static string Create_Embedding {
            get {
                return ResourceManager.GetString("Create_Embedding", resourceCulture);
            }
        }
        
        public static string Create_Prompt {
            get {
                return ResourceManager.GetString("Create_Prompt", resourceCulture);
            }
        }
        
        public static string Credit_Details {
            get {
                return ResourceManager.GetString("Credit_Details", resourceCulture);
            }
        }
        
        public static string Credit_TransactionType {
            get {
                return ResourceManager.GetString("Credit_TransactionType", resourceCulture);
            }
        }
        
        public static string Credit_Usage {
            get {
                return ResourceManager.GetString("Credit_Usage", resourceCulture);
            }
        }
        
        public static string Credits {
            get {
                return ResourceManager.GetString("Credits", resourceCulture);
            }
        }
        
        public static string Credits_Consumed {
            get {
                return ResourceManager.GetString("Credits_Consumed", resourceCulture);
            }
        }
        
        public static string Credits_End_Alert {
            get {
                return ResourceManager.GetString("Credits_End_Alert", resourceCulture);
            }
        }
        
        public static string Credits1 {
            get {
                return ResourceManager.GetString("Credits1", resourceCulture);
            }
        }
        
        public static string CreditsCanNotBeRequiredIfAuthenticationIsNotRequired {
            get {
                return ResourceManager.GetString("CreditsCanNotBeRequiredIfAuthenticationIsNotRequired", resourceCulture);
            }
        }
        
        public static string CreditsPerRequest {
            get {
                return ResourceManager.GetString("CreditsPerRequest", resourceCulture);
            }
        }
        
        public static string CreditTransactionType_GrantFree {
            get {
                return ResourceManager.GetString("CreditTransactionType_GrantFree", resourceCulture);
            }
        }
        
        public static string CreditTransactionType_Purchase {
            get {
                return ResourceManager.GetString("CreditTransactionType_Purchase", resourceCulture);
            }
        }
        
        public static string CreditTransactionType_Usage {
            get {
                return ResourceManager.GetString("CreditTransactionType_Usage", resourceCulture);
            }
        }
        
        public static string CurrentCreditAmount {
            get {
                return ResourceManager.GetString("CurrentCreditAmount", resourceCulture);
            }
        }
        
        public static string Currently_Processing {
            get {
                return ResourceManager.GetString("Currently_Processing", resourceCulture);
            }
        }
        
        public static string DebugeMode {
            get {
                return ResourceManager.GetString("DebugeMode", resourceCulture);
            }
        }
        
        public static string Default_Chat_Title {
            get {
                return ResourceManager.GetString("Default_Chat_Title", resourceCulture);
            }
        }
        
        public static string Demo {
            get {
                return ResourceManager.GetString("Demo", resourceCulture);
            }
        }
        
        public static string Dimension {
            get {
                return ResourceManager.GetString("Dimension", resourceCulture);
            }
        }
        
        public static string Dimension_CanNot_Be_Changed {
            get {
                return ResourceManager.GetString("Dimension_CanNot_Be_Changed", resourceCulture);
            }
        }
        
        public static string DisplayName {
            get {
                return ResourceManager.GetString("DisplayName", resourceCulture);
            }
        }
        
        public static string DistanceMetric {
            get {
                return ResourceManager.GetString("DistanceMetric", resourceCulture);
            }
        }
        
        public static string DistanceMetric_CanNot_Be_Changed {
            get {
                return ResourceManager.GetString("DistanceMetric_CanNot_Be_Changed", resourceCulture);
            }
        }
        
        public static string DistanceMetric_Cosine {
            get {
                return ResourceManager.GetString("DistanceMetric_Cosine", resourceCulture);
            }
        }
        
        public static string DistanceMetric_DotProduct {
            get {
                return ResourceManager.GetString("DistanceMetric_DotProduct", resourceCulture);
            }
        }
        
        public static string DistanceMetric_Euclidean {
            get {
                return ResourceManager.GetString("DistanceMetric_Euclidean", resourceCulture);
            }
        }
        
        public static string Document_Currently_Being_Processed {
            get {
                return ResourceManager.GetString("Document_Currently_Being_Processed", resourceCulture);
            }
        }
        
        public static string Document_Details {
            get {
                return ResourceManager.GetString("Document_Details", resourceCulture);
            }
        }
        
        public static string Document_Information {
            get {
                return ResourceManager.GetString("Document_Information", resourceCulture);
            }
        }
        
        public static string Document_Management {
            get {
                return ResourceManager.GetString("Document_Management", resourceCulture);
            }
        }
        
        public static string Document_Ready_For_Use_In_Embeddings {
            get {
                return ResourceManager.GetString("Document_Ready_For_Use_In_Embeddings", resourceCulture);
            }
        }
        
        public static string Documents {
            get {
                return ResourceManager.GetString("Documents", resourceCulture);
            }
        }
        
        public static string Embedding {
            get {
                return ResourceManager.GetString("Embedding", resourceCulture);
            }
        }
        
        public static string Embedding_Failed_Alert {
            get {
                return ResourceManager.GetString("Embedding_Failed_Alert", resourceCulture);
            }
        }
        
        public static string Embedding_Statistics {
            get {
                return ResourceManager.GetString("Embedding_Statistics", resourceCulture);
            }
        }
        
        public static string Embedding1 {
            get {
                return ResourceManager.GetString("Embedding1", resourceCulture);
            }
        }
        
        public static string EmbeddingContextRules_Prompt_Template {
            get {
                return ResourceManager.GetString("EmbeddingContextRules_Prompt_Template", resourceCulture);
            }
        }
        
        public static string Embeddings {
            get {
                return ResourceManager.GetString("Embeddings", resourceCulture);
            }
        }
        
        public static string EmbeddingStatus {
            get {
                return ResourceManager.GetString("EmbeddingStatus", resourceCulture);
            }
        }
        
        public static string EmbeddingStatus_Failed {
            get {
                return ResourceManager.GetString("EmbeddingStatus_Failed", resourceCulture);
            }
        }
        
        public static string EmbeddingStatus_Processed {
            get {
                return ResourceManager.GetString("EmbeddingStatus_Processed", resourceCulture);
            }
        }
        
        public static string EmbeddingStatus_Processing {
            get {
                return ResourceManager.GetString("EmbeddingStatus_Processing", resourceCulture);
            }
        }
        
        public static string EmbeddingTokens {
            get {
                return ResourceManager.GetString("EmbeddingTokens", resourceCulture);
            }
        }
        
        public static string Endpoint {
            get {
                return ResourceManager.GetString("Endpoint", resourceCulture);
            }
        }
        
        public static string ExpireDateTime {
            get {
                return ResourceManager.GetString("ExpireDateTime", resourceCulture);
            }
        }
        
        public static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        
        public static string Failed_Documents {
            get {
                return ResourceManager.GetString("Failed_Documents", resourceCulture);
            }
        }
        
        public static string Failed_To_Create_New_Chat {
            get {
                return ResourceManager.GetString("Failed_To_Create_New_Chat", resourceCulture);
            }
        }
        
        public static string Failed_To_Retrieve_Messages {
            get {
                return ResourceManager.GetString("Failed_To_Retrieve_Messages", resourceCulture);
            }
        }
        
        public static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }
        
        public static string File_Description {
            get {
                return ResourceManager.GetString("File_Description", resourceCulture);
            }
        }
        
        public static string FileBytes {
            get {
                return ResourceManager.GetString("FileBytes", resourceCulture);
            }
        }
        
        public static string FileName {
            get {
                return ResourceManager.GetString("FileName", resourceCulture);
            }
        }
        
        public static string FileType {
            get {
                return ResourceManager.GetString("FileType", resourceCulture);
            }
        }
        
        public static string FileUrl {
            get {
                return ResourceManager.GetString("FileUrl", resourceCulture);
            }
        }
        
        public static string FirstMessageContent {
            get {
                return ResourceManager.GetString("FirstMessageContent", resourceCulture);
            }
        }
        
        public static string FormattingRules_Prompt_Template {
            get {
                return ResourceManager.GetString("FormattingRules_Prompt_Template", resourceCulture);
            }
        }
        
        public static string FreeCredits {
            get {
                return ResourceManager.GetString("FreeCredits", resourceCulture);
            }
        }
        
        public static string FrequencyPenalty {
            get {
                return ResourceManager.GetString("FrequencyPenalty", resourceCulture);
            }
        }
        
        public static string History {
            get {
                return ResourceManager.GetString("History", resourceCulture);
            }
        }
        
        public static string HistoryTokens {
            get {
                return ResourceManager.GetString("HistoryTokens", resourceCulture);
            }
        }
        
        public static string ImageGenerationOnlySupportedForGoogleProvider {
            get {
                return ResourceManager.GetString("ImageGenerationOnlySupportedForGoogleProvider", resourceCulture);
            }
        }
        
        public static string Improve_The_Model {
            get {
                return ResourceManager.GetString("Improve_The_Model", resourceCulture);
            }
        }
        
        public static string Improve_The_Model_Description {
            get {
                return ResourceManager.GetString("Improve_The_Model_Description", resourceCulture);
            }
        }
        
        public static string Inactive {
            get {
                return ResourceManager.GetString("Inactive", resourceCulture);
            }
        }
        
        public static string Input_Tokens {
            get {
                return ResourceManager.GetString("Input_Tokens", resourceCulture);
            }
        }
        
        public static string InputTokensPerCredit {
            get {
                return ResourceManager.GetString("InputTokensPerCredit", resourceCulture);
            }
        }
        
        public static string Just_Now {
            get {
                return ResourceManager.GetString("Just_Now", resourceCulture);
            }
        }
        
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        public static string Last_Activity {
            get {
                return ResourceManager.GetString("Last_Activity", resourceCulture);
            }
        }
        
        public static string LLMParameters {
            get {
                return ResourceManager.GetString("LLMParameters", resourceCulture);
            }
        }
        
        public static string Max_Requests_Per_Day_Exceeded {
            get {
                return ResourceManager.GetString("Max_Requests_Per_Day_Exceeded", resourceCulture);
            }
        }
        
        public static string Max_Requests_Per_Hour_Exceeded {
            get {
                return ResourceManager.GetString("Max_Requests_Per_Hour_Exceeded", resourceCulture);
            }
        }
        
        public static string Max_Requests_Per_Minute_Exceeded {
            get {
                return ResourceManager.GetString("Max_Requests_Per_Minute_Exceeded", resourceCulture);
            }
        }
        
        public static string MaxInputTokens {
            get {
                return ResourceManager.GetString("MaxInputTokens", resourceCulture);
            }
        }
        
        public static string MaxInputTokensIsLessThanPromptsTokensAndAMrginForMessage {
            get {
                return ResourceManager.GetString("MaxInputTokensIsLessThanPromptsTokensAndAMrginForMessage", resourceCulture);
            }
        }
        
        public static string MaxOutputTokens {
            get {
                return ResourceManager.GetString("MaxOutputTokens", resourceCulture);
            }
        }

        public static string MaxRequestsPerDay {
            get {
                return ResourceManager.GetString("MaxRequestsPerDay", resourceCulture);
            }
        }

        public static string MaxRequestsPerHour {
            get {
                return ResourceManager.GetString("MaxRequestsPerHour", resourceCulture);
            }
        }

        public static string MaxRequestsPerMinute {
            get {
                return ResourceManager.GetString("MaxRequestsPerMinute", resourceCulture);
            }
        }

        public static string MaxSimilarChunks {
            get {
                return ResourceManager.GetString("MaxSimilarChunks", resourceCulture);
            }
        }
        
        public static string MaxTokens {
            get {
                return ResourceManager.GetString("MaxTokens", resourceCulture);
            }
        }
        
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        public static string Message_EmbeddingContexts {
            get {
                return ResourceManager.GetString("Message_EmbeddingContexts", resourceCulture);
            }
        }
        
        public static string Message_Exceeds_MaxInput_Tokens {
            get {
                return ResourceManager.GetString("Message_Exceeds_MaxInput_Tokens", resourceCulture);
            }
        }
        
        public static string Message_Prompts {
            get {
                return ResourceManager.GetString("Message_Prompts", resourceCulture);
            }
        }
        
        public static string Messages {
            get {
                return ResourceManager.GetString("Messages", resourceCulture);
            }
        }
        
        public static string Messages_Count {
            get {
                return ResourceManager.GetString("Messages_Count", resourceCulture);
            }
        }
        
        public static string Messages_Processed {
            get {
                return ResourceManager.GetString("Messages_Processed", resourceCulture);
            }
        }
        
        public static string MessagesCount {
            get {
                return ResourceManager.GetString("MessagesCount", resourceCulture);
            }
        }
        
        public static string MessageTokens {
            get {
                return ResourceManager.GetString("MessageTokens", resourceCulture);
            }
        }
        
        public static string Metadata {
            get {
                return ResourceManager.GetString("Metadata", resourceCulture);
            }
        }
        
        public static string MinSimilarityScore {
            get {
                return ResourceManager.GetString("MinSimilarityScore", resourceCulture);
            }
        }
        
        public static string ModelName {
            get {
                return ResourceManager.GetString("ModelName", resourceCulture);
            }
        }
        
        public static string Msg {
            get {
                return ResourceManager.GetString("Msg", resourceCulture);
            }
        }
        
        public static string New_Chat {
            get {
                return ResourceManager.GetString("New_Chat", resourceCulture);
            }
        }
        
        public static string New_Message {
            get {
                return ResourceManager.GetString("New_Message", resourceCulture);
            }
        }
        
        public static string No_Embedding {
            get {
                return ResourceManager.GetString("No_Embedding", resourceCulture);
            }
        }
        
        public static string No_EmbeddingContexts {
            get {
                return ResourceManager.GetString("No_EmbeddingContexts", resourceCulture);
            }
        }
        
        public static string No_Messages_Yet {
            get {
                return ResourceManager.GetString("No_Messages_Yet", resourceCulture);
            }
        }
        
        public static string No_PlanCategory {
            get {
                return ResourceManager.GetString("No_PlanCategory", resourceCulture);
            }
        }
        
        public static string No_Prompts {
            get {
                return ResourceManager.GetString("No_Prompts", resourceCulture);
            }
        }
        
        public static string Not_Enough_Credits {
            get {
                return ResourceManager.GetString("Not_Enough_Credits", resourceCulture);
            }
        }
        
        public static string OnlyOneBotCanBeAssignedToWidget {
            get {
                return ResourceManager.GetString("OnlyOneBotCanBeAssignedToWidget", resourceCulture);
            }
        }
        
        public static string Order {
            get {
                return ResourceManager.GetString("Order", resourceCulture);
            }
        }
        
        public static string Output_Tokens {
            get {
                return ResourceManager.GetString("Output_Tokens", resourceCulture);
            }
        }
        
        public static string OutputTokensPerCredit {
            get {
                return ResourceManager.GetString("OutputTokensPerCredit", resourceCulture);
            }
        }
        
        public static string Plan_Name {
            get {
                return ResourceManager.GetString("Plan_Name", resourceCulture);
            }
        }
        
        public static string PlanCategoryId {
            get {
                return ResourceManager.GetString("PlanCategoryId", resourceCulture);
            }
        }
        
        public static string PresencePenalty {
            get {
                return ResourceManager.GetString("PresencePenalty", resourceCulture);
            }
        }
        
        public static string Preview {
            get {
                return ResourceManager.GetString("Preview", resourceCulture);
            }
        }
        
        public static string Primary_Info {
            get {
                return ResourceManager.GetString("Primary_Info", resourceCulture);
            }
        }
        
        public static string Processed_Documents {
            get {
                return ResourceManager.GetString("Processed_Documents", resourceCulture);
            }
        }
        
        public static string Processing {
            get {
                return ResourceManager.GetString("Processing", resourceCulture);
            }
        }
        
        public static string Processing_Documents {
            get {
                return ResourceManager.GetString("Processing_Documents", resourceCulture);
            }
        }
        
        public static string Processing_Exclamation {
            get {
                return ResourceManager.GetString("Processing_Exclamation", resourceCulture);
            }
        }
        
        public static string Processing_Failed {
            get {
                return ResourceManager.GetString("Processing_Failed", resourceCulture);
            }
        }
        
        public static string Processing_Failed_Exclamation {
            get {
                return ResourceManager.GetString("Processing_Failed_Exclamation", resourceCulture);
            }
        }
        
        public static string Prompt {
            get {
                return ResourceManager.GetString("Prompt", resourceCulture);
            }
        }
        
        public static string Prompt_Content {
            get {
                return ResourceManager.GetString("Prompt_Content", resourceCulture);
            }
        }
        
        public static string Prompt_Order {
            get {
                return ResourceManager.GetString("Prompt_Order", resourceCulture);
            }
        }
        
        public static string Prompt_Templates {
            get {
                return ResourceManager.GetString("Prompt_Templates", resourceCulture);
            }
        }
        
        public static string Prompt_Title {
            get {
                return ResourceManager.GetString("Prompt_Title", resourceCulture);
            }
        }
        
        public static string Prompt_Type {
            get {
                return ResourceManager.GetString("Prompt_Type", resourceCulture);
            }
        }
        
        public static string Prompt1 {
            get {
                return ResourceManager.GetString("Prompt1", resourceCulture);
            }
        }
        
        public static string Prompts {
            get {
                return ResourceManager.GetString("Prompts", resourceCulture);
            }
        }
        
        public static string PromptStatus {
            get {
                return ResourceManager.GetString("PromptStatus", resourceCulture);
            }
        }
        
        public static string PromptStatus_Active {
            get {
                return ResourceManager.GetString("PromptStatus_Active", resourceCulture);
            }
        }
        
        public static string PromptStatus_Inactive {
            get {
                return ResourceManager.GetString("PromptStatus_Inactive", resourceCulture);
            }
        }
        
        public static string PromptTokens {
            get {
                return ResourceManager.GetString("PromptTokens", resourceCulture);
            }
        }
        
        public static string PromptType_Assistant {
            get {
                return ResourceManager.GetString("PromptType_Assistant", resourceCulture);
            }
        }
        
        public static string PromptType_Developer {
            get {
                return ResourceManager.GetString("PromptType_Developer", resourceCulture);
            }
        }
        
        public static string PromptType_System {
            get {
                return ResourceManager.GetString("PromptType_System", resourceCulture);
            }
        }
        
        public static string PromptType_User {
            get {
                return ResourceManager.GetString("PromptType_User", resourceCulture);
            }
        }
        
        public static string Provider {
            get {
                return ResourceManager.GetString("Provider", resourceCulture);
            }
        }
        
        public static string Provider_AmazonBedrock {
            get {
                return ResourceManager.GetString("Provider_AmazonBedrock", resourceCulture);
            }
        }
        
        public static string Provider_Anthropic {
            get {
                return ResourceManager.GetString("Provider_Anthropic", resourceCulture);
            }
        }
        
        public static string Provider_AzureAIInference {
            get {
                return ResourceManager.GetString("Provider_AzureAIInference", resourceCulture);
            }
        }
        
        public static string Provider_AzureOpenAI {
            get {
                return ResourceManager.GetString("Provider_AzureOpenAI", resourceCulture);
            }
        }
        
        public static string Provider_Google {
            get {
                return ResourceManager.GetString("Provider_Google", resourceCulture);
            }
        }
        
        public static string Provider_HuggingFace {
            get {
                return ResourceManager.GetString("Provider_HuggingFace", resourceCulture);
            }
        }
        
        public static string Provider_Mistral {
            get {
                return ResourceManager.GetString("Provider_Mistral", resourceCulture);
            }
        }
        
        public static string Provider_Ollama {
            get {
                return ResourceManager.GetString("Provider_Ollama", resourceCulture);
            }
        }
        
        public static string Provider_ONNX {
            get {
                return ResourceManager.GetString("Provider_ONNX", resourceCulture);
            }
        }
        
        public static string Provider_OpenAI {
            get {
                return ResourceManager.GetString("Provider_OpenAI", resourceCulture);
            }
        }
        
        public static string Purchase_Information {
            get {
                return ResourceManager.GetString("Purchase_Information", resourceCulture);
            }
        }
        
        public static string Quick_Actions {
            get {
                return ResourceManager.GetString("Quick_Actions", resourceCulture);
            }
        }
        
        public static string Ready_For_Use {
            get {
                return ResourceManager.GetString("Ready_For_Use", resourceCulture);
            }
        }
        
        public static string Remove_Document_Confirmation {
            get {
                return ResourceManager.GetString("Remove_Document_Confirmation", resourceCulture);
            }
        }
        
        public static string Remove_Embedding_Confirmation {
            get {
                return ResourceManager.GetString("Remove_Embedding_Confirmation", resourceCulture);
            }
        }
        
        public static string Remove_Prompt_Confirmation {
            get {
                return ResourceManager.GetString("Remove_Prompt_Confirmation", resourceCulture);
            }
        }
        
        public static string RequiresAuthentication {
            get {
                return ResourceManager.GetString("RequiresAuthentication", resourceCulture);
            }
        }
        
        public static string RequiresCredit {
            get {
                return ResourceManager.GetString("RequiresCredit", resourceCulture);
            }
        }
        
        public static string Score {
            get {
                return ResourceManager.GetString("Score", resourceCulture);
            }
        }
        
        public static string Search_Chats {
            get {
                return ResourceManager.GetString("Search_Chats", resourceCulture);
            }
        }
        
        public static string See_In_Chatbot_UI {
            get {
                return ResourceManager.GetString("See_In_Chatbot_UI", resourceCulture);
            }
        }
        
        public static string Sender {
            get {
                return ResourceManager.GetString("Sender", resourceCulture);
            }
        }
        
        public static string Start_Chat {
            get {
                return ResourceManager.GetString("Start_Chat", resourceCulture);
            }
        }
        
        public static string Stopped {
            get {
                return ResourceManager.GetString("Stopped", resourceCulture);
            }
        }
        
        public static string Subscription {
            get {
                return ResourceManager.GetString("Subscription", resourceCulture);
            }
        }
        
        public static string Successfully_Processed_Exclamation {
            get {
                return ResourceManager.GetString("Successfully_Processed_Exclamation", resourceCulture);
            }
        }
        
        public static string SystemName {
            get {
                return ResourceManager.GetString("SystemName", resourceCulture);
            }
        }
        
        public static string SystemName_CanNot_Be_Changed {
            get {
                return ResourceManager.GetString("SystemName_CanNot_Be_Changed", resourceCulture);
            }
        }
        
        public static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        public static string Theme {
            get {
                return ResourceManager.GetString("Theme", resourceCulture);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        public static string Tokenization_Details {
            get {
                return ResourceManager.GetString("Tokenization_Details", resourceCulture);
            }
        }
        
        public static string Tokens {
            get {
                return ResourceManager.GetString("Tokens", resourceCulture);
            }
        }
        
        public static string Tokens_Received_From_AI {
            get {
                return ResourceManager.GetString("Tokens_Received_From_AI", resourceCulture);
            }
        }

        public static string Tokens_Sent_To_AI {
            get {
                return ResourceManager.GetString("Tokens_Sent_To_AI", resourceCulture);
            }
        }

        public static string Tokens1 {
            get {
                return ResourceManager.GetString("Tokens1", resourceCulture);
            }
        }
        
        public static string TokenType {
            get {
                return ResourceManager.GetString("TokenType", resourceCulture);
            }
        }
        
        public static string TokenType_Input {
            get {
                return ResourceManager.GetString("TokenType_Input", resourceCulture);
            }
        }
        
        public static string TokenType_Output {
            get {
                return ResourceManager.GetString("TokenType_Output", resourceCulture);
            }
        }
        
        public static string TopK {
            get {
                return ResourceManager.GetString("TopK", resourceCulture);
            }
        }
        
        public static string TopP {
            get {
                return ResourceManager.GetString("TopP", resourceCulture);
            }
        }
        
        public static string Total_Chats {
            get {
                return ResourceManager.GetString("Total_Chats", resourceCulture);
            }
        }
        
        public static string Total_Chunks {
            get {
                return ResourceManager.GetString("Total_Chunks", resourceCulture);
            }
        }
        
        public static string Total_Credits_Used {
            get {
                return ResourceManager.GetString("Total_Credits_Used", resourceCulture);
            }
        }
        
        public static string Total_Documents {
            get {
                return ResourceManager.GetString("Total_Documents", resourceCulture);
            }
        }
        
        public static string Total_Messages {
            get {
                return ResourceManager.GetString("Total_Messages", resourceCulture);
            }
        }
        
        public static string Total_Messages_Exchanged {
            get {
                return ResourceManager.GetString("Total_Messages_Exchanged", resourceCulture);
            }
        }
        
        public static string Total_Users {
            get {
                return ResourceManager.GetString("Total_Users", resourceCulture);
            }
        }
        
        public static string TotalInputTokens {
            get {
                return ResourceManager.GetString("TotalInputTokens", resourceCulture);
            }
        }
        
        public static string TotalOutputTokens {
            get {
                return ResourceManager.GetString("TotalOutputTokens", resourceCulture);
            }
        }
        
        public static string TotalUsedCredits {
            get {
                return ResourceManager.GetString("TotalUsedCredits", resourceCulture);
            }
        }
        
        public static string Transaction_Details {
            get {
                return ResourceManager.GetString("Transaction_Details", resourceCulture);
            }
        }
        
        public static string Type_Message {
            get {
                return ResourceManager.GetString("Type_Message", resourceCulture);
            }
        }
        
        public static string Unlimited {
            get {
                return ResourceManager.GetString("Unlimited", resourceCulture);
            }
        }
        
        public static string Update_Access_Control {
            get {
                return ResourceManager.GetString("Update_Access_Control", resourceCulture);
            }
        }
        
        public static string Update_Embedding {
            get {
                return ResourceManager.GetString("Update_Embedding", resourceCulture);
            }
        }
        
        public static string Update_Primary_Info {
            get {
                return ResourceManager.GetString("Update_Primary_Info", resourceCulture);
            }
        }
        
        public static string Update_Prompt {
            get {
                return ResourceManager.GetString("Update_Prompt", resourceCulture);
            }
        }
        
        public static string Updte_Bot {
            get {
                return ResourceManager.GetString("Updte_Bot", resourceCulture);
            }
        }
        
        public static string Uploaded_Documents {
            get {
                return ResourceManager.GetString("Uploaded_Documents", resourceCulture);
            }
        }
        
        public static string Usage_Information {
            get {
                return ResourceManager.GetString("Usage_Information", resourceCulture);
            }
        }
        
        public static string UsedCredits {
            get {
                return ResourceManager.GetString("UsedCredits", resourceCulture);
            }
        }
        
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        public static string User_Authenticated {
            get {
                return ResourceManager.GetString("User_Authenticated", resourceCulture);
            }
        }
        
        public static string User_AuthenticationState {
            get {
                return ResourceManager.GetString("User_AuthenticationState", resourceCulture);
            }
        }
        
        public static string User_Details {
            get {
                return ResourceManager.GetString("User_Details", resourceCulture);
            }
        }
        
        public static string User_Email {
            get {
                return ResourceManager.GetString("User_Email", resourceCulture);
            }
        }
        
        public static string User_Unauthenticated {
            get {
                return ResourceManager.GetString("User_Unauthenticated", resourceCulture);
            }
        }
        
        public static string UserCredits {
            get {
                return ResourceManager.GetString("UserCredits", resourceCulture);
            }
        }
        
        public static string UserId {
            get {
                return ResourceManager.GetString("UserId", resourceCulture);
            }
        }
        
        public static string Users_Who_Used_This_Bot {
            get {
                return ResourceManager.GetString("Users_Who_Used_This_Bot", resourceCulture);
            }
        }
        
        public static string UsersCount {
            get {
                return ResourceManager.GetString("UsersCount", resourceCulture);
            }
        }
        
        public static string Vector_Chunks_Created {
            get {
                return ResourceManager.GetString("Vector_Chunks_Created", resourceCulture);
            }
        }
        
        public static string View_Chats {
            get {
                return ResourceManager.GetString("View_Chats", resourceCulture);
            }
        }
        
        public static string Welcome_Message_Content {
            get {
                return ResourceManager.GetString("Welcome_Message_Content", resourceCulture);
            }
        }
        
        public static string Welcome_Message_Title {
            get {
                return ResourceManager.GetString("Welcome_Message_Title", resourceCulture);
            }
        }
        
        public static string WidgetBotNotFound {
            get {
                return ResourceManager.GetString("WidgetBotNotFound", resourceCulture);
            }
        }
    }
}
