/*
 * Keeps one image record as a JSON string in a database-backed variable named "DailyImage" and
 * reads fields from it. Refresh resets the variable and, if it then reads empty, downloads fresh
 * JSON through HttpCommunication and stores it. The getters parse the stored JSON again on every
 * call. Each returns an empty string for a missing field, unparsable text or any failure. All
 * getters and Refresh share one static semaphore, so a read never overlaps the reset-and-download
 * sequence.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace QuizApp.Services
{
    public class DailyImage
    {
        readonly Database _db = DependencyService.Get<Database>();
        readonly Logger _logger = DependencyService.Get<Logger>();

        /// <summary>
        /// Created on first use, so the database variable is built only when IsValid, a getter or
        /// Refresh first touches it.
        /// </summary>
        readonly Lazy<ManualResetVariable<string>> _dailyImage;

        /// <summary>
        /// 1 while a Refresh runs, 0 otherwise; changed only through Interlocked.
        /// </summary>
        int _inRefresh;

        /// <summary>
        /// Static with a count of one, so it serializes access across every DailyImage instance,
        /// not just this one.
        /// </summary>
        static readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        public bool IsValid => _dailyImage.Value.IsValid && !string.IsNullOrEmpty(_dailyImage.Value.Value);

        public DailyImage()
        {
            _dailyImage = new Lazy<ManualResetVariable<string>>(() =>
                new ManualResetVariable<string>(_db, "DailyImage", () => string.Empty));
        }

        public async Task<string> GetImageUrlAsync()
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                var dailyImageJson = _dailyImage.Value.Value;
                if (!string.IsNullOrEmpty(dailyImageJson))
                {
                    try
                    {
                        // Invalid JSON or a non-string token makes Parse or the cast throw; the
                        // empty catch swallows that and the method returns an empty string.
                        return (string) JObject.Parse(dailyImageJson)?["urls"]?["regular"] ?? string.Empty;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                // Failures outside parsing, such as reading the stored value, are logged rather
                // than thrown.
                _logger.Log($"DailyImage.GetImageUrlAsync: {e}");
            }
            finally
            {
                // Released in finally, so the early return inside try still frees the semaphore.
                _semaphoreSlim.Release();
            }

            return string.Empty;
        }

        public async Task<string> GetAuthorAsync()
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                var dailyImageJson = _dailyImage.Value.Value;
                if (!string.IsNullOrEmpty(dailyImageJson))
                {
                    try
                    {
                        return (string) JObject.Parse(dailyImageJson)?["user"]?["name"] ?? string.Empty;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Log($"DailyImage.GetImageUrlAsync: {e}");
            }
            finally
            {
                _semaphoreSlim.Release();
            }

            return string.Empty;
        }

        public async Task<string> GetAuthorUrlAsync()
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                var dailyImageJson = _dailyImage.Value.Value;
                if (!string.IsNullOrEmpty(dailyImageJson))
                {
                    try
                    {
                        return (string) JObject.Parse(dailyImageJson)
                                      ?["user"]?["links"]?["html"]
                               ?? string.Empty;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Log($"DailyImage.GetImageUrlAsync: {e}");
            }
            finally
            {
                _semaphoreSlim.Release();
            }

            return string.Empty;
        }

        public async Task<string> GetDescriptionAsync()
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                var dailyImageJson = _dailyImage.Value.Value;
                if (!string.IsNullOrEmpty(dailyImageJson))
                {
                    try
                    {
                        var jObject = JObject.Parse(dailyImageJson);
                        // Prefers description, falls back to alt_description when the first is
                        // missing or null, then to an empty string.
                        return (string) jObject?["description"]
                               ?? (string) jObject?["alt_description"] ?? string.Empty;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Log($"DailyImage.GetImageUrlAsync: {e}");
            }
            finally
            {
                _semaphoreSlim.Release();
            }

            return string.Empty;
        }

        public async void Refresh()
        {
            try
            {
                // Only the call that flips the flag from 0 to 1 proceeds; a call arriving during a
                // refresh returns at once without waiting.
                if (Interlocked.CompareExchange(ref _inRefresh, 1, 0) == 0)
                {
                    await _semaphoreSlim.WaitAsync();
                    try
                    {
                        // Reset runs before the read, so a download happens only when the variable
                        // is empty after its reset.
                        _dailyImage.Value.Reset();
                        var dailyImageJson = _dailyImage.Value.Value;
                        if (string.IsNullOrEmpty(dailyImageJson))
                        {
                            // GetImage returns an empty string on failure, and that empty result
                            // is stored as well.
                            dailyImageJson = await GetImage();
                            _dailyImage.Value.Value = dailyImageJson;
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Log($"DailyImage.Refresh: {e}");
                    }
                    finally
                    {
                        _semaphoreSlim.Release();
                        Interlocked.Exchange(ref _inRefresh, 0);
                    }
                }
            }
            catch (Exception e)
            {
                // Refresh is async void, so this outer catch is the last place an exception can be
                // logged.
                _logger.Log($"DailyImage.Refresh(Out): {e}");
            }
        }

        async Task<string> GetImage()
        {
            try
            {
                // Network or decoding errors are logged here and reported as an empty string.
                return await HttpCommunication.GetImageJsonAsync();
            }
            catch (Exception e)
            {
                _logger.Log($"DailyImage.GetImage: {e}");
            }

            return string.Empty;
        }
    }
}
