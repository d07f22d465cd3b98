#region using

using System;
using System.Linq;
using System.Net.Http;
using C9Automation.BackEndApis.CallDataApi.Domain;
using C9Automation.Configuration;

#endregion

namespace C9Automation.BackEndApis.CallDataApi
{
    /// <summary>
    /// Client for the call data service; Name is the key used to pick its configuration.
    /// </summary>
    internal class CallDataApiClient : ExternalRestApiClient
    {
        public const string Name = "calldataapi";

        /// <summary>
        /// Never assigned in the shown code, so MapRegion would get null and throw on ApiUrl unless
        /// it is set elsewhere.
        /// </summary>
        private EnvironmentConfig environmentConfig;

        public CallDataApiClient(EnvironmentConfig environmentConfig, ApiKeyPair apiKeyPair)
            : base(
                new ApiSettings(environmentConfig)
                {
                    ApiName = Name,
                },
                apiKeyPair)
        {
            this.environmentConfig = environmentConfig;
        }

        internal CallRecordsPageV11 SearchCallRecordsV11(CallRecordsRequest callRecordsRequest)
        {
            return Send<CallRecordsPageV11, CallRecordsRequest>(HttpMethod.Post, "/v1.1/calls/metadata", new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>(), callRecordsRequest);
        }

        internal CallRecordsPageV11 SearchCallRecordsV2(CallRecordsRequestV2 callRecordsRequest)
        {
            // Overwrites any region the caller set, so the configured environment always decides
            // where V2 searches go.
            callRecordsRequest.Region = MapRegion(environmentConfig);
            return Send<CallRecordsPageV11, CallRecordsRequestV2>(HttpMethod.Post, "/v2/calls/metadata", new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>(), callRecordsRequest);
        }// End of function SearchCallRecordsV2

        private static Regions MapRegion(EnvironmentConfig config)
        {
            Regions regionModel;
            // ApiUrl's region wins; RestUrl's region is used only when that one is null.
            switch (config.ApiUrl.Region ?? config.RestUrl.Region)
            { 
                case Region.Use1:
                    regionModel = Regions.US;
                    break;
                case Region.Euc1:
                    regionModel = Regions.DE;
                    break;
                case Region.Apse1:
                    regionModel = Regions.SG;
                    break;
                case Region.Apse2:
                    regionModel = Regions.AU;
                    break;
                // Any other or null region falls back to US, the same as Use1.
                default:
                    regionModel = Regions.US;
                    break;
            }

            return regionModel;
        }

        /// <summary>
        /// Single entry point callers use, so the search version can change here alone.
        /// </summary>
        internal CallRecordsPageV11 SearchCallRecords(CallRecordsRequestV2 callRecordsRequest)
        {
            return SearchCallRecordsV2(callRecordsRequest);
        }// End of function SearchCallRecords

        /// <summary>
        /// Searches for call records across all available regions and returns the first region with non-empty call records.
        /// </summary>
        /// <param name="callRecordsRequest">The call records request configuration, which will be used across all regions.</param>
        ///
        internal global::System.ValueTuple<Regions, CallRecordsPageV11>? SearchCallRecordsAnyRegion(CallRecordsRequestV2 callRecordsRequest)
        {
            // Iterate through all available regions
            foreach (var region in Enum.GetValues(typeof(Regions)))
            {
                // Set the current region in the request
                callRecordsRequest.Region = (Regions)region;

                // Send the request to the current region
                var result = Send<CallRecordsPageV11, CallRecordsRequestV2>(
                    HttpMethod.Post,
                    "/v2/calls/metadata",
                    new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>(),
                    callRecordsRequest
                );

                // Check if the result is not null and contains records
                if (result != null && result.CallRecords?.Any() == true)
                {
                    // Return the first successful response with non-empty call records
                    return ((Regions)region, result);
                }
            }

            // Also returned when every region answers with null or an empty list, so null does not
            // separate errors from no data.
            return null; // Return null if no region has non-empty records
        }
    }
}
