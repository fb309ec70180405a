/*
 * Runs an ASP.NET Core web app whose middleware matches each request path against registered
 * prefixes, asks the matching handler for an IAction, fills it from the query string and POST
 * body, executes it and writes the result as flat text, XML or JSON. AddActionsHandler and
 * AddTablesQueryHandler put prefix/handler pairs in the shared static handlers list, which
 * ProcessRequest reads on every request. ProcessAction binds parameters, runs the action inside an
 * event source scope, filters list results with unbound query keys and wraps them in a Response
 * envelope with request metadata. Failures are passed to Logger, and HandleException and Reply
 * send plain-text 404 or 500 replies.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Formats;
using Sydevan.Data.Interfaces;
using Sydevan.Rest.Query;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Http.Json;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Newtonsoft.Json;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace Sydevan.Rest
{
    public static class RestServer
    {
        /// <summary>
        /// Receives the innermost exception from any failure while binding or executing an action;
        /// when null, nothing is logged.
        /// </summary>
        public static Action<Exception> Logger;

        public static void Start(int port)
        {
            var builder = WebApplication.CreateBuilder();
            // The "+" host binds every host name on the port, over plain HTTP only.
            builder.WebHost.UseUrls($"http://+:{port}/");
            StartUp(builder);
        }

        private static void StartUp(WebApplicationBuilder appBuilder)
        {
            var app = appBuilder.Build();

            // Add exception handling
            app.UseDeveloperExceptionPage();

            // ProcessRequest runs for every request; when no registered handler claims the path,
            // it calls the next delegate.
            app.Use(ProcessRequest);

            // Waits until the server listens, so a port that cannot be bound fails Start.
            app.StartAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Each entry pairs a path prefix with a function that builds an action from the request.
        /// ProcessRequest sorts the entries by prefix length on each request, so the order of
        /// registration does not decide which handler runs.
        /// </summary>
        static List<Tuple<PathString, Func<HttpContext, IAction>>> handlers = new List<Tuple<PathString, Func<HttpContext, IAction>>>();

        public static void AddActionsHandler(string pathPrefix, Func<string, IAction> handler)
        {
            // The prefix is parsed as a URI component, so escaped characters in it are decoded
            // before it is compared with request paths.
            var start = PathString.FromUriComponent(pathPrefix);

            handlers.Add(Tuple.Create(start, (Func<HttpContext, IAction>)(x =>
            {
                PathString c;

                if (x.Request.Path.StartsWithSegments(start, out c))
                {
                    // The rest of the path after the prefix, with slashes trimmed, goes to the
                    // handler. For example, prefix "/api" and path "/api/orders/" give "orders",
                    // and a request for the bare prefix gives an empty string.
                    return handler(c.Value.Trim('/'));
                }
                else
                {
                    // ProcessRequest checks the prefix before it calls this function, so a request
                    // that reaches here has already matched.
                    return null;
                }
            })));
        }

        public static void AddTablesQueryHandler()
        {
            var start = PathString.FromUriComponent("/table");

            handlers.Add(Tuple.Create(start, (Func<HttpContext, IAction>)(x =>
            {
                PathString path;

                if (x.Request.Path.StartsWithSegments(start, out path))
                {
                    // For the path "/table/Orders/42", this gives "Orders/42".
                    var table = path.Value.Trim('/');

                    // With no slash left, the whole remainder is a table name, so "/table/Orders"
                    // queries the Orders table.
                    if (table.IndexOf('/') < 0)
                    {
                        return new TableQuery(path.Value.Trim('/'));
                    }
                    else
                    {
                        // Exactly one segment must follow the table name. "Orders/42" gives the
                        // key "42" and the table "Orders". "Orders/1/2" makes Single throw
                        // InvalidOperationException, which ProcessRequest catches and turns into a
                        // 500 reply through HandleException.
                        var primaryKey = table.Split('/').Skip(1).Single();
                        table = table.Split('/').First();

                        return new EntityAction(table, primaryKey);
                    }
                }
                else
                {
                    return null;
                }
            })));
        }

        /// <summary>
        /// Checked on every pass of the routing loop. Only an explicit false blocks the request, so
        /// a null delegate lets every request through.
        /// </summary>
        public static Func<bool> ValidLicense { get; set; }

        /// <summary>
        /// Picks handlers whose prefix matches the path, starting with the shortest prefix. A
        /// handler whose action sets TryNext is skipped, and the loop moves to the next match. The
        /// first action that does not set TryNext is processed, and the pipeline stops there. If no
        /// handler is left, the request falls through to the default processor.
        /// </summary>
        public async static Task ProcessRequest(HttpContext context, Func<Task> defaultProcessor)
        {
            try
            {
                var syncIOFeature = context.Features.Get<IHttpBodyControlFeature>();

                if (syncIOFeature != null)
                {
                    // ProcessAction reads the body with StreamReader.ReadToEnd and writes through
                    // StreamWriter synchronously. Kestrel rejects synchronous I/O by default, so
                    // without this flag those calls would throw InvalidOperationException.
                    syncIOFeature.AllowSynchronousIO = true;
                }

                // Holds the prefix strings of handlers that deferred with TryNext, so each pass of
                // the loop picks a handler that has not been tried yet.
                var tried = new HashSet<string>();

                while (true)
                {
                    // A null delegate gives null, which is not false, so the check passes.
                    if (ValidLicense?.Invoke() == false)
                    {
                        context.Response.ContentType = "text/plain";

                        context.Response.StatusCode = 500;

                        using (var writer = new StreamWriter(context.Response.Body, Encoding.UTF8))
                        {
                            writer.Write("Could not validate license");
                            return;

                        }
                    }

                    // Ordering by ascending length tries "/table" before a longer prefix such as
                    // "/table/x". Because tried stores prefix text, two handlers registered with
                    // the same prefix are both excluded once either of them defers.
                    var pair = handlers.OrderBy(x => x.Item1.Value.Length).Where(x => !tried.Contains(x.Item1.Value) && context.Request.Path.StartsWithSegments(x.Item1)).FirstOrDefault();

                    if (pair != null)
                    {
                        var action = pair.Item2(context);

                        // The deferring prefix is recorded and the loop runs again, so every
                        // handler is called at most once per request.
                        if (action.TryNext)
                        {
                            tried.Add(pair.Item1.Value);
                        }
                        else
                        {
                            // The action is processed synchronously, and the return skips the
                            // default processor.
                            ProcessAction(context, action);
                            return;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException is caught here, such as the one from Single in
                // the table handler. As HandleException is written, both of its branches return
                // true, so a reply is always sent and the rethrow below is not taken.
                if (context.HandleException(ex))
                {
                    return;
                }
                else
                {
                    throw;

                }
            }

            await defaultProcessor();
        }

        /// <summary>
        /// Resolves the output format, binds query values and any POST body onto action.Parameters,
        /// executes the action, then serializes the result or an error envelope into the response.
        /// Unbound query keys become filter arguments for IQueryable or list results.
        /// </summary>
        private static void ProcessAction(HttpContext context, IAction action)
        {
            // When this is set, the same serialized text sent to the client is also written to
            // this file in the flat-text, XML and JSON paths. Write failures are ignored.
            string fileName = context.Request.Query["fileName"];

            // The copy is written only inside the working folder; a name that leads out of it is
            // ignored.
            if (!String.IsNullOrWhiteSpace(fileName) && !Path.GetFullPath(fileName).StartsWith(Path.GetFullPath("." + Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
            {
                fileName = null;
            }

            // The format is taken from the "accept" query value first, then from the Accept
            // header, and defaults to "text/json". It selects a flat-file parser, and any value
            // containing "xml" selects XML output.
            string accept = context.Request.Query["accept"].ToString();

            if (String.IsNullOrWhiteSpace(accept))
            {
                accept = (string)context.Request.Headers["Accept"];
            }

            if (String.IsNullOrWhiteSpace(accept))
            {
                accept = "text/json";
            }

            // Query keys that match no parameter property are collected here. If any are present,
            // list and query results are filtered later in this method.
            Dictionary<string, object> filterArgs = new Dictionary<string, object>();

            // Started before binding, so the reported Duration covers binding, execution and
            // counting.
            var sw = Stopwatch.StartNew();

            object data = null;
            string error = null;

            try
            {
                // When Parameters is null, the query string and body are ignored, and filterArgs
                // stays empty, so no filtering happens.
                if (action.Parameters != null)
                {
                    foreach (var keyValue in context.Request.Query)
                    {
                        // The reserved check ignores case. "fileName" is not reserved, so unless
                        // the parameters type has such a property, it also lands in filterArgs.
                        if (!reservedArgs.Contains(keyValue.Key))
                        {
                            //set properties if supported by args
                            var prop = action.Parameters.GetType().GetCachedProperty(keyValue.Key, false);

                            if (prop != null)
                            {
                                // A single non-blank value is passed as it is. Repeated or blank
                                // values are joined in brackets: "?id=1&id=2" gives "[1, 2]", and
                                // "?name=" gives "[]".
                                prop.Set(action.Parameters, keyValue.Value.Count == 1 && !String.IsNullOrWhiteSpace(keyValue.Value.First()) ? keyValue.Value.First() : "[" + String.Join(", ", keyValue.Value.ToArray()) + "]");
                            }
                            else
                            {
                                //push remainig key / values into filterArgs
                                filterArgs.Add(keyValue.Key, keyValue.Value.ToArray());
                            }
                        }
                    }

                    // Only POST requests have their body bound; bodies sent with other methods are
                    // ignored.
                    if (context.Request.Method.Equals("POST", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var body = new StreamReader(context.Request.Body).ReadToEnd();

                        // The "parser" query value chooses a flat-file format. When GetParser
                        // returns null, the body is treated as a raw string, XML or JSON depending
                        // on the content type.
                        var format = FlatFileParser.GetParser((string)context.Request.Query["parser"]);

                        var bodyProperty = action.Parameters.GetType().GetCachedProperty("Body");

                        if (format != null)
                        {
                            // In the flat-file path, Body must be a generic list type. It is
                            // created when it is null so that parsed rows can be appended to it.
                            var list = (System.Collections.IList)bodyProperty.GetValue(action.Parameters);

                            if (list == null)
                            {
                                list = (System.Collections.IList)Activator.CreateInstance(bodyProperty.PropertyType);
                                bodyProperty.SetValue(action.Parameters, list);
                            }

                            // The item type is the list's only generic argument, so List<Order>
                            // gives Order.
                            var itemType = list.GetType().GetGenericArguments().Single();
                            List<PropertyInfo> columnProperties = null;

                            foreach (var row in format.Parse(body))
                            {
                                if (columnProperties == null)
                                {
                                    // The first parsed row is the header. Each column name is
                                    // resolved to a property of the item type, and a column with
                                    // no matching property maps to null.
                                    columnProperties = row.Select(x => itemType.GetCachedProperty(x, true)).ToList();
                                }
                                else
                                {
                                    // Each later row becomes a new item, and each value is
                                    // assigned by column position to the property found in the
                                    // header.
                                    var item = Activator.CreateInstance(itemType);

                                    for (int i = 0; i < row.Count; i++)
                                    {
                                        if (columnProperties[i] != null) columnProperties[i].Set(item, row[i]);
                                    }

                                    list.Add(item);
                                }
                            }
                        }
                        else
                        {
                            var c = context.Request.ContentType;

                            if (bodyProperty != null)
                            {
                                // A string Body receives the raw request text unchanged.
                                if (bodyProperty.PropertyType == typeof(string))
                                {
                                    bodyProperty.SetValue(action.Parameters, body);
                                }
                                else
                                {
                                    var list = (System.Collections.IList)bodyProperty.GetValue(action.Parameters);

                                    if (list == null)
                                    {
                                        list = (System.Collections.IList)Activator.CreateInstance(bodyProperty.PropertyType);
                                        bodyProperty.SetValue(action.Parameters, list);
                                    }

                                    // The content type is matched by substring, so
                                    // "application/xml" and "text/xml" both take this branch.
                                    if (c.IndexOf("/xml") > 0)
                                    {
                                        var xmlDoc = XDocument.Parse(body);

                                        // The root's Row children are copied under a new Request
                                        // element. That element is then converted to JSON with its
                                        // root omitted, so ds has the form {"Row": ...}.
                                        var xDoc = new XElement("Request", xmlDoc.Root.Elements("Row"));

                                        var ds = Newtonsoft.Json.JsonConvert.DeserializeObject(Newtonsoft.Json.JsonConvert.SerializeXNode(xDoc, Newtonsoft.Json.Formatting.None, true));

                                        var option = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Include };
                                        // In Newtonsoft's XML conversion, a single Row element
                                        // becomes a JSON object instead of a one-item array.
                                        // Repeated Row elements become an array.
                                        var json = Newtonsoft.Json.JsonConvert.SerializeObject(((dynamic)ds).Row, option);

                                        bodyProperty.SetValue(action.Parameters, Sydevan.Data.Dynamic.DataTypes.Parse(list.GetType(), json));
                                    }
                                    else if (c.IndexOf("/json") > 0)
                                    {
                                        var ds = Newtonsoft.Json.JsonConvert.DeserializeObject(body);

                                        var option = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Include };

                                        // A JSON body must be shaped as
                                        // {"Request":{"Rows":[...]}}. Only Rows is passed on to
                                        // DataTypes.Parse with the list type.
                                        var json = Newtonsoft.Json.JsonConvert.SerializeObject(((dynamic)ds).Request.Rows, option);

                                        bodyProperty.SetValue(action.Parameters, Sydevan.Data.Dynamic.DataTypes.Parse(list.GetType(), json));

                                    }
                                    else
                                    {
                                        // Other content types, such as text/plain, throw here. The
                                        // catch below turns that into a 500 error envelope.
                                        throw new ArgumentException("Unsupported content type: " + c);
                                    }

                                }
                            }
                        }
                    }
                }

                // The scope is disposed when Execute returns or throws, so the "REST" source
                // applies only while the action runs.
                using (Context.CreateEventSourceScope("REST"))
                {
                    action.Execute();
                }

                data = action.Result;
            }
            catch (Exception ex)
            {
                // Unwrapping reports the root cause, for example the inner exception of a
                // TargetInvocationException raised by reflection.
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;

                }

                Logger?.Invoke(ex);

                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                error = ex.Message;
                // The status is 500, but the error object still goes through the normal formatting
                // below. As a one-element array, it is also wrapped in the envelope with a
                // TotalCount of 1.
                data =
                    new[]
                    {
                        new
                        {
                            Code = 0,
                            Error = true,
                            Message = ex.Message
                        }
                    };
            }

            // An action that sets its own ContentType skips filtering and envelopes. The error
            // message, or data.ToString(), is written as the entire body.
            if (!string.IsNullOrWhiteSpace(action.ContentType))
            {
                context.Response.ContentType = action.ContentType;

                using (var writer = new StreamWriter(context.Response.Body, Encoding.UTF8))
                {
                    writer.Write(error ?? data?.ToString());
                }

                return;
            }

            if (filterArgs.Any())
            {
                // Plain lists are turned into IQueryable so that the filter applies to in-memory
                // results as well.
                if (data is System.Collections.IList list)
                {
                    data = list.AsQueryable();
                }
            }

            if (data is IQueryable && filterArgs.Any())
            {
                data = ((IQueryable)data).Filter(filterArgs);
            }


            // When accept names a flat-file format and the data can be enumerated, the rows are
            // written as text/plain. Otherwise, output falls through to XML or JSON.
            var parser = FlatFileParser.GetParser(accept);

            if (parser != null && data is System.Collections.IEnumerable)
            {
                context.Response.ContentType = "text/plain";

                var textWriter = new StringWriter();

                parser.Save(textWriter, (System.Collections.IEnumerable)data);

                // The whole text is built in memory first, so the same string can be written to
                // fileName and to the response.
                string result = textWriter.GetStringBuilder().ToString();
                textWriter.Dispose();

                if (!String.IsNullOrWhiteSpace(fileName))
                {
                    try
                    {
                        File.WriteAllText(fileName, result, Encoding.UTF8);
                    }
                    catch
                    {
                    }
                }

                using (var writer = new StreamWriter(context.Response.Body, Encoding.UTF8))
                {
                    writer.Write(result);
                }
            }
            else
            {
                // Because of covariance, sequences of reference types match here. A List<int> does
                // not match, so it takes the else branch, which has no TotalCount.
                if (data is IEnumerable<object>)
                {
                    int totalRows = 0;

                    if (data is IQueryable)
                    {
                        try
                        {
                            // Count and ToList each enumerate the query. TotalCount therefore
                            // comes from the filtered query, and the same filtered rows are then
                            // materialized.
                            totalRows = ((IQueryable)data).Count();
                            data = ((IEnumerable<object>)data).ToList();
                        }
                        catch (Exception ex)
                        {
                            // A failure while evaluating the query is answered directly by
                            // HandleException, which returns 404 when the message is "Sequence
                            // contains no elements" and 500 otherwise.
                            if (context.HandleException(ex))
                            {
                                return;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    else
                    {
                        totalRows = ((IEnumerable<object>)data).Count();
                    }

                    // Metadata sent with every sequence result. LoadedDate uses local server time.
                    var arg = new
                    {
                        PathParameters = context.Request.Path.Value,
                        QueryParameters = action.Parameters,
                        FilterArgs = filterArgs,
                        LoadedDate = DateTime.Now,
                        TotalCount = totalRows,
                        Duration = sw.Elapsed
                    };

                    // XML output names the row list Rows, and JSON output names it Data.
                    if (accept.IndexOf("xml", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        data = new
                        {
                            Response = new
                            {
                                Arg = arg,
                                Rows = data
                            }
                        };
                    }
                    else
                    {
                        data = new
                        {
                            Response = new
                            {
                                Arg = arg,
                                Data = data
                            }
                        };
                    }
                }
                else
                {
                    // Results that are not sequences get the same envelope without a TotalCount.
                    data =
                        new
                        {
                            Response = new
                            {
                                Arg = new
                                {
                                    PathParameters = context.Request.Path.Value,
                                    QueryParameters = action.Parameters,
                                    FilterArgs = filterArgs,
                                    LoadedDate = DateTime.Now,
                                    Duration = sw.Elapsed
                                },
                                Data = data
                            }
                        };
                }

                // XML is produced by serializing to JSON and converting with DeserializeXNode.
                // That conversion needs a single top-level property, which the Response wrapper
                // provides as the root element.
                if (accept.IndexOf("xml", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    var option = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Include };
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(data, option);

                    context.Response.ContentType = "text/xml";

                    var xDoc = Newtonsoft.Json.JsonConvert.DeserializeXNode(json);

                    try
                    {
                        var result = xDoc.ToString();

                        if (!String.IsNullOrWhiteSpace(fileName))
                        {
                            try
                            {
                                File.WriteAllText(fileName, result, Encoding.UTF8);
                            }
                            catch
                            {
                            }
                        }

                        using (var writer = new StreamWriter(context.Response.Body, Encoding.UTF8))
                        {
                            writer.Write(result);
                            writer.Flush();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while converting or writing XML is answered with an XML error
                        // document that has the same Arg metadata.
                        context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                        while (ex.InnerException != null)
                        {
                            ex = ex.InnerException;

                        }

                        string result = Newtonsoft.Json.JsonConvert.DeserializeXNode(Newtonsoft.Json.JsonConvert.SerializeObject(
                            new
                            {
                                Response = new
                                {
                                    Arg = new
                                    {
                                        PathParameters = context.Request.Path.Value,
                                        QueryParameters = action.Parameters,
                                        FilterArgs = filterArgs,
                                        LoadedDate = DateTime.Now,
                                        Duration = sw.Elapsed
                                    },
                                    Data = new
                                    {
                                        Error = true,
                                        Message = new string(ex.Message.Select(x => x < ' ' ? ' ' : x).ToArray())
                                    }
                                }
                            })).ToString();

                        using (var writer = new StreamWriter(context.Response.Body, Encoding.UTF8))
                        {
                            writer.Write(result);
                            writer.Flush();
                        }
                    }
                }
                else
                {
                    // This is the default output for any accept value that does not contain "xml"
                    // and does not name a flat-file parser. Null values are written out rather
                    // than dropped.
                    context.Response.ContentType = "application/json";

                    {
                        var option = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Include };
                        var result = Newtonsoft.Json.JsonConvert.SerializeObject(data, option);

                        if (!String.IsNullOrWhiteSpace(fileName))
                        {
                            try
                            {
                                File.WriteAllText(fileName, result, Encoding.UTF8);
                            }
                            catch
                            {
                            }
                        }

                        using (var writer = new StreamWriter(context.Response.Body, Encoding.UTF8))
                        {
                            writer.Write(result);
                            writer.Flush();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Query keys in this set are never bound to properties or used as filters, and matching
        /// ignores case. Reserving "Body" keeps the query string from setting the body property.
        /// </summary>
        public static readonly HashSet<string> reservedArgs = new HashSet<string>(new[] { "Accept", "Body", "Parser" }, StringComparer.InvariantCultureIgnoreCase);


        /// <summary>
        /// Matches the message that LINQ's First and Single give on an empty sequence and turns it
        /// into a 404 reply. Any other exception gets a 500 reply with its full text. Both branches
        /// report the request as handled.
        /// </summary>
        static bool HandleException(this HttpContext context, Exception ex)
        {
            if (ex.Message.Contains("Sequence contains no elements"))
            {
                Reply(context, (int)HttpStatusCode.NotFound, "text/plain", "Not found");
                return true;
            }
            else
            {
                Reply(context, (int)HttpStatusCode.InternalServerError, "text/plain", "Inernal server error: " + ex.ToString());
                return true;
            }
        }

        static void Reply(this HttpContext context, int statusCode, string contentType, string content)
        {
            context.Response.StatusCode = statusCode;
            context.Response.ContentType = contentType;

            var bytes = Encoding.UTF8.GetBytes(content);
            // Content-Length is the UTF-8 byte count rather than the character count, so "Not
            // found" gives 9.
            context.Response.ContentLength = bytes.Length;
            context.Response.BodyWriter.Write(bytes);
        }
    }
}
