/*
 * Fetches a counter value over HTTP on every call, with no caching. The response body is read
 * synchronously and returned directly if it parses as an integer. Otherwise it is parsed as JSON
 * and the value at the configured path is used. HTTP and JSON errors are logged and wrapped in
 * GlobalCounterException.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using Sydevan.CAM.Common.Extensions;
using Serilog;

namespace Sydevan.CAM.Common.GlobalCounter;

/// API-based implementation of the counter source.
/// This class implements the ICounterSource interface to provide a counter from an API endpoint.
public class ApiCounterSource : ICounterSource
{
    private readonly string _apiEndpointUrl;
    private readonly string? _jsonPath;
    
    /// <summary>
    /// A single static client is shared by every instance, so no call creates its own HttpClient.
    /// </summary>
    private static readonly HttpClient _httpClient = new HttpClient();
    
    public ApiCounterSource(string apiEndpointUrl, string? jsonPath, bool failOnBadRead)
    {
        // A null URL fails at construction instead of at the first read. jsonPath may be null and
        // is consulted only when the body is not a bare integer.
        _apiEndpointUrl = apiEndpointUrl ?? throw new GlobalCounterException("apiEndpointUrl is null");
        _jsonPath = jsonPath;
    }

    /// Retrieves the current global counter value from the API endpoint.
    public int GetNumber()
    {
        try
        {
            var json = _httpClient.GetAsync(_apiEndpointUrl).GetAwaiter().GetResult().Content.ReadAsStringAsync().GetAwaiter().GetResult();
            
            // If the API returns a direct integer value, use it as is
            if (int.TryParse(json, out var directValue))
            {
                // For example, a body of "42" or " 42 " returns 42 without any JSON parsing,
                // because int.TryParse accepts surrounding whitespace.
                return directValue;
            }
            
            // A body such as {"count": 42} fails the integer check and is parsed here. Malformed
            // JSON raises JsonException, which is handled below.
            var node = JsonNode.Parse(json).SelectToken(_jsonPath);
                
            if (node is not null)
            {
                var value = node.GetInt32Value();
                    
                if (value.HasValue)
                {
                    return value.Value;
                }
                else
                {
                    throw new GlobalCounterException($"The value at JSON Path '{_jsonPath}' is not a valid integer.");
                }
            }
            else
            {
                throw new GlobalCounterException($"No value found at JSON Path '{_jsonPath}'.");
            }
            
        }
        catch (HttpRequestException httpEx)
        {
            Log.Error(httpEx, "Error making API request to {ApiEndpointUrl}", _apiEndpointUrl);
            throw new GlobalCounterException($"Error making API request: {httpEx.Message}", httpEx);
        }
        catch (JsonException jsonEx)
        {
            Log.Error(jsonEx, "Error parsing JSON response from {ApiEndpointUrl}", _apiEndpointUrl);
            throw new GlobalCounterException($"Error parsing JSON: {jsonEx.Message}", jsonEx);
        }
        catch (Exception ex)
        {
            // Any exception the two handlers above do not take is logged with both the URL and the
            // path, then rethrown with its original stack.
            Log.Error(ex, "Error getting number from API {ApiEndpointUrl} using path {JsonPath}", 
                _apiEndpointUrl, _jsonPath);
            throw; // Re-throw to maintain the original exception behavior
        }
    }
}
