/*
 * Sets up the map page each time it appears: it attaches map event handlers, configures pin
 * clustering and, on a first show with no known position, registers MessagingCenter handlers that
 * keep the map in step with messages sent elsewhere in the app. These handlers share the page's
 * pin state (map.Pins, _allPins, _tags, _archivedPins) and the polygon and spinner views. Most map
 * changes are queued through App.BeginInvokeOnMainThread, so a handler can finish before its
 * change is applied. A PageChangedMessage handler re-enters OnAppearing when navigation reaches
 * the map page. _isInited, set by the first AddPinMessage, stops later appearances from repeating
 * the setup. Most handlers time their work with a Stopwatch between App.BeginOperation and
 * App.EndOperation.
 */
using Bravetec.Common.Core.Entities;
using ZenreMex.Entities;
using ZenreMex.Messages;
using ZenreMex.Messages.Map;
using ZenreMex.Messages.Map.Filter;
using ZenreMex.Messages.Map.Pins;
using ZenreMex.Messages.Subscriptions;
using ZenreMex.Utils;
using ZenreMex.Utils.Extensions;
using ZenreMex.ViewModel;
using Newtonsoft.Json;
using Plugin.InputKit.Shared.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Clustering;
using Xamarin.Forms.Xaml;
using Polygon = Xamarin.Forms.GoogleMaps.Polygon;

namespace ZenreMex.Views
{
    public partial class MapPage : BaseContentPage
    {
        /// <summary>
        /// Runs in three stages: an optional page-change hook, an early return once the page is set
        /// up, and then the map and subscription setup, which only runs while the view model has no
        /// position.
        /// </summary>
        protected override void OnAppearing()
        {
            // skipSubscribe is set to true only by the handler below, just before it calls
            // OnAppearing again, so that nested call does not register the page-change hook a
            // second time.
            if (!skipSubscribe)
            {

                // Removing the subscription before adding it keeps one handler per subscriber and
                // key, even when the page appears many times.
                MessagingCenter.Unsubscribe<PageChangedMessage>(this, PageChangedMessage.MessageKey);
                MessagingCenter.Subscribe<PageChangedMessage>(this, PageChangedMessage.MessageKey, message =>
                {
                    // Messages for other page types are ignored. For the map page, the hook
                    // removes itself first and then re-runs OnAppearing.
                    if (message.PageType == PageType.MapPage)
                    {
                        MessagingCenter.Unsubscribe<PageChangedMessage>(this, PageChangedMessage.MessageKey);
                        skipSubscribe = true;
                        OnAppearing();
                    }
                });
            }

            // Once _isInited is true, or when App.ReturningFromDetails is set, the page keeps its
            // existing map, handlers and subscriptions and skips the rest of the setup.
            if (_isInited || App.ReturningFromDetails)
                return;

            // When a position is already known the spinner is hidden at once. Otherwise the map
            // itself is hidden.
            if (ViewModelCasted.Position.HasValue)
            {
                ProcessSpinner(false);
            }
            else
            {
                map.IsVisible = false;
            }


            App.CurrentPage = this;

            // Detaching with -= does nothing if the handler is not attached, so each
            // remove-then-add pair leaves exactly one handler per event, however often this code
            // runs.
            map.PinClicked -= Map_PinClicked;
            map.PinClicked += Map_PinClicked;

            map.MapClicked -= MapOnMapClicked;
                map.MapClicked += MapOnMapClicked;

            map.CameraIdled -= Map_CameraIdled;
                map.CameraIdled += Map_CameraIdled;

            // A long press goes to the same handler as a normal tap, so both behave the same.
            map.MapLongClicked -= MapOnMapClicked;
                map.MapLongClicked += MapOnMapClicked;

            map.UiSettings.ZoomControlsEnabled = false;

            // Pins are grouped with grid-based clustering, using the buckets from the rest of this
            // partial class.
            map.ClusterOptions.SetBuckets(buckets);
            map.ClusterOptions.Algorithm = ClusterAlgorithm.GridBased;

            // The filter map also has its zoom buttons turned off, the same as the main map.
            mapFilter.UiSettings.ZoomControlsEnabled = false;

            // The subscriptions are registered before the view model starts loading, so any
            // message it sends is already handled. When a position is known, all three steps are
            // skipped.
            if (!ViewModelCasted.Position.HasValue)
            {
                ProcessSubs();

                MoveToAppRegion(true);

                // Runs the view model's OnAppearing on the thread pool, so the page's appearing
                // call returns without waiting for it.
                Task.Run(() =>
                {
                    ViewModelCasted.OnAppearing(null);
                });
            }

            // Each subscription below removes its earlier registration first, which makes it safe
            // to call ProcessSubs more than once.
            void ProcessSubs()
            {
                MessagingCenter.Unsubscribe<AddPinMessage>(this, AddPinMessage.MessageKey);
                // Pins wait until _isBusy clears. The flag is checked every 50 ms with no timeout,
                // so nothing is added while it stays true.
                MessagingCenter.Subscribe<AddPinMessage>(this, AddPinMessage.MessageKey, async message =>
                {
                    var sw = new Stopwatch(); sw.Start(); App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");
                    while (_isBusy)
                    {
                        await Task.Delay(50);
                    }

                    // The first pin message marks the page as initialised. From then on the guard
                    // near the top of OnAppearing returns early.
                    if (!_isInited)
                    {
                        _isInited = true;
                    }

                    App.BeginInvokeOnMainThread(() =>
                    {
                        // A single Pin takes priority. PinSet is used only when Pin is null. A
                        // null or empty set adds nothing, but the operation is still closed.
                        if (message.Pin != null)
                        {
                            AddPin(message.Pin);
                        }
                        else if (message.PinSet != null && message.PinSet.Any())
                        {
                            foreach (var pin in message.PinSet)
                            {
                                AddPin(pin);
                            }
                        }
                        // The timer stops inside the main-thread callback, so the logged time
                        // includes the wait for _isBusy and the time spent in the dispatch queue.
                        sw.Stop(); App.EndOperation(this.GetType(), message.GetType(), sw.ElapsedMilliseconds, "OnAppearing");
                        sw = null;
                    }, this.GetType());

                });


                MessagingCenter.Unsubscribe<AdTypeChangedMessage>(this, AdTypeChangedMessage.MessageKey);
                // A change of ad type closes filter setup, as if its exit button had been pressed
                // with no sender, but only while the filter is enabled.
                MessagingCenter.Subscribe<AdTypeChangedMessage>(this, AdTypeChangedMessage.MessageKey, message =>
                {
                    var sw = new Stopwatch(); sw.Start(); App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");
                    if (ViewModelCasted.IsFilterEnabled)
                    {
                        Setup_ExitClicked(null, EventArgs.Empty);
                    }

                    sw.Stop(); App.EndOperation(this.GetType(), message.GetType(), sw.ElapsedMilliseconds, "OnAppearing");
                    sw = null;
                });


                MessagingCenter.Unsubscribe<ClearMapFilterMessage>(this, ClearMapFilterMessage.MessageKey);
                // Clears the filter through the same path as its remove button, again only when
                // the filter is enabled.
                MessagingCenter.Subscribe<ClearMapFilterMessage>(this, ClearMapFilterMessage.MessageKey, message =>
                {
                    var sw = new Stopwatch(); sw.Start(); App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");
                    if (ViewModelCasted.IsFilterEnabled)
                    {
                        RemoveFilter_Clicked(null, EventArgs.Empty);
                    }

                    sw.Stop(); App.EndOperation(this.GetType(), message.GetType(), sw.ElapsedMilliseconds, "OnAppearing");
                    sw = null;
                });


                MessagingCenter.Unsubscribe<SubscriptionStatusChangedMessage>(this, SubscriptionStatusChangedMessage.MessageKey);
                // When a subscription stops being active, filter setup is closed whether or not
                // the filter is enabled.
                MessagingCenter.Subscribe<SubscriptionStatusChangedMessage>(this, SubscriptionStatusChangedMessage.MessageKey, message =>
                {
                    var sw = new Stopwatch(); sw.Start(); App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");
                    if (!message.IsActiveNow)
                    {
                        Setup_ExitClicked(null, EventArgs.Empty);
                    }

                    sw.Stop(); App.EndOperation(this.GetType(), message.GetType(), sw.ElapsedMilliseconds, "OnAppearing");
                    sw = null;
                });


                MessagingCenter.Unsubscribe<RemovePinMessage>(this, RemovePinMessage.MessageKey);
                // Removes every pin whose Tag text equals FlatId. ToList takes a snapshot first,
                // so removals queued for the main thread never change the sequence being
                // enumerated.
                MessagingCenter.Subscribe<RemovePinMessage>(this, RemovePinMessage.MessageKey, message =>
                {
                    var sw = new Stopwatch(); sw.Start(); App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");

                    try
                    {
                        if (map.Pins != null && map.Pins.Count > 0)
                        {
                            foreach (var pin in map.Pins.Where(x => x.Tag.ToString() == message.FlatId).ToList())
                            {
                                // This log line is written once for each matching pin, before its
                                // removal has been applied.
                                Log.I(this, $"RemovePinMessage with {message.FlatId} processed, pin removed");

                                App.BeginInvokeOnMainThread(() =>
                                {
                                    // The pin leaves the map, _allPins and _tags, and its tag is
                                    // recorded in _archivedPins. ResetHiddenMessage empties that
                                    // set.
                                    map.Pins.Remove(pin);
                                    _allPins.Remove(pin);
                                    _tags.Remove(pin.Tag);
                                    _archivedPins.Add(pin.Tag);
                                }, this.GetType());
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.E(this, "RemovePinMessage", e);
                    }
                    finally
                    {
                        // The operation ends once the removals are queued, not when the main
                        // thread has applied them.
                        sw.Stop(); App.EndOperation(this.GetType(), message.GetType(), sw.ElapsedMilliseconds, "OnAppearing");
                        sw = null;
                    }
                });


                MessagingCenter.Unsubscribe<ClearPinsMessage>(this, ClearPinsMessage.MessageKey);
                MessagingCenter.Subscribe<ClearPinsMessage>(this, ClearPinsMessage.MessageKey, message =>
                {
                    // Clears the pins with no timing around it.
                    ClearPins();
                });

                MessagingCenter.Unsubscribe<ShowFlatImageMessage>(this, ShowFlatImageMessage.MessageKey);
                MessagingCenter.Subscribe<ShowFlatImageMessage>(this, ShowFlatImageMessage.MessageKey, message =>
                {
                    App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");
                    // Only the visibility change runs on the main thread.
                    App.BeginInvokeOnMainThread(() => FlatImage.IsVisible = true, this.GetType());
                });

                MessagingCenter.Unsubscribe<AdOpenedMessage>(this, AdOpenedMessage.MessageKey);
                MessagingCenter.Subscribe<AdOpenedMessage>(this, AdOpenedMessage.MessageKey, message =>
                {
                    var sw = new Stopwatch(); sw.Start(); App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");
                    // The whole handler, including the data-source lookup, runs on the main
                    // thread.
                    App.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            // If the flat is not found, the map is left unchanged and only a log
                            // line is written.
                            FlatMobile flat = App.AppDataSource.GetFlat(message.FlatId);
                            if (flat != null)
                            {
                                // Finds the pin by casting Tag to string. The pin is then taken
                                // off the map and added back with the icon that matches the flat's
                                // current state.
                                Pin pin = map.Pins.FirstOrDefault(x => (string)x.Tag == message.FlatId);
                                if (pin != null)
                                {
                                    map.Pins.Remove(pin);
                                    pin.Icon = flat.GetPinIcon();
                                    map.Pins.Add(pin);
                                }

                                Log.I(this, $"AdOpenedMessage with flat {flat.Id} processed");
                            }
                            else
                            {
                                Log.I(this, $"AdOpenedMessage with flat {message.FlatId} ignored: flats not found");
                            }

                        }
                        catch (Exception e)
                        {
                            ZenreMex.Utils.Log.E(this, "AdOpenedMessage", e);
                        }
                        finally
                        {
                            sw.Stop(); App.EndOperation(this.GetType(), message.GetType(), sw.ElapsedMilliseconds, "OnAppearing");
                            sw = null;
                        }
                    }, this.GetType());
                });

                MessagingCenter.Unsubscribe<SavedPolygonMessage>(this, SavedPolygonMessage.MessageKey);
                MessagingCenter.Subscribe<SavedPolygonMessage>(this, SavedPolygonMessage.MessageKey, message =>
                {
                    var sw = new Stopwatch(); sw.Start(); App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");
                    // Only the first matching branch runs. For example, a message with Reset true
                    // on an empty map fails the first test and goes on to the Polygon, Polygons
                    // and MetroPolygons checks in that order.
                    if (message.Reset && map.Polygons.Any())
                    {
                        App.BeginInvokeOnMainThread(() =>
                        {
                            map.Polygons.Clear();
                        }, this.GetType(), true);
                    }
                    else if (message.Polygon != null && map.Polygons.Count == 0)
                    {
                        // The polygon is built on the calling thread. Only the Add call is sent to
                        // the main thread.
                        var polygon = new Polygon();

                        // Vertices are sorted by Number because the order of Positions sets the
                        // outline. Unsorted points could make the polygon cross itself.
                        foreach (var item in message.Polygon.OrderBy(x => x.Number))
                        {
                            polygon.Positions.Add(item.Position);
                        }
                        polygon.StrokeColor = Color.Blue;
                        polygon.StrokeWidth = 1f;
                        // FromRgba with integers takes 0–255 channels. An alpha of 80 gives about
                        // 31% opacity (80/255), so the map stays visible under the fill.
                        polygon.FillColor = Color.FromRgba(255, 182, 0, 80);
                        polygon.ZIndex = 0;

                        App.BeginInvokeOnMainThread(() =>
                        {
                            map.Polygons.Add(polygon);
                        }, this.GetType());
                    }
                    else if (message.Polygons != null && message.Polygons.Any())
                    {
                        App.BeginInvokeOnMainThread(() =>
                        {
                            // Clearing inside the same callback replaces the old polygons with the
                            // new set in one main-thread pass.
                            map.Polygons.Clear();

                            foreach (var polyList in message.Polygons)
                            {
                                var polygon = new Polygon();

                                foreach (var item in polyList.OrderBy(x => x.Number))
                                {
                                    polygon.Positions.Add(item.Position);
                                }
                                polygon.StrokeColor = Color.Blue;
                                polygon.StrokeWidth = 1f;
                                polygon.FillColor = Color.FromRgba(255, 182, 0, 80);
                                polygon.ZIndex = 0;

                                map.Polygons.Add(polygon);
                            }

                        }, this.GetType());
                    }
                    else if (message.MetroPolygons != null && message.MetroPolygons.Any())
                    {

                        App.BeginInvokeOnMainThread(() =>
                        {
                            map.Polygons.Clear();

                            // Each entry pairs a key with its vertex list. The key gives one
                            // colour, used for both stroke and fill, and the stroke is 5 wide
                            // instead of 1.
                            foreach (var polyList in message.MetroPolygons)
                            {
                                var polygon = new Polygon();

                                foreach (var item in polyList.Value.OrderBy(x => x.Number))
                                {
                                    polygon.Positions.Add(item.Position);
                                }

                                var color = polyList.Key.GetColor();

                                polygon.StrokeColor = color;
                                polygon.StrokeWidth = 5f;

                                    polygon.FillColor = color;

                                polygon.ZIndex = 0;

                                map.Polygons.Add(polygon);
                            }

                        }, this.GetType());
                    }

                    sw.Stop(); App.EndOperation(this.GetType(), message.GetType(), sw.ElapsedMilliseconds, "OnAppearing");
                    sw = null;
                });

                MessagingCenter.Unsubscribe<ChangeLikeMessage>(this, ChangeLikeMessage.MessageKey);
                MessagingCenter.Subscribe<ChangeLikeMessage>(this, ChangeLikeMessage.MessageKey, async message =>
                {
                    var sw = new Stopwatch(); sw.Start(); App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");
                    // Waits half a second before reading the flat, whatever the message contents.
                    await Task.Delay(TimeSpan.FromMilliseconds(500));

                    try
                    {
                        // Nothing is updated while _allPins is empty, not even a pin already on
                        // the map.
                        if (_allPins != null && _allPins.Count > 0)
                        {
                            var flat = App.AppDataSource.GetFlat(message.FlatId);
                            if (flat != null)
                            {
                                if (map.Pins != null && map.Pins.Count > 0)
                                {
                                    var tempPin = map.Pins.FirstOrDefault(x => x.Tag.ToString() == message.FlatId);
                                    if (tempPin != null)
                                    {
                                        // The map change is queued for the main thread, while
                                        // _allPins below is updated at once on the current thread.
                                        App.BeginInvokeOnMainThread(() =>
                                        {
                                            map.Pins.Remove(tempPin);
                                            tempPin.Icon = flat.GetPinIcon();
                                            map.Pins.Add(tempPin);
                                        }, this.GetType());
                                    }
                                }

                                var pin = _allPins.FirstOrDefault(x => x.Tag.ToString() == message.FlatId);
                                if (pin != null)
                                {
                                    // Removing and re-adding moves the pin to the end of _allPins
                                    // with its new icon.
                                    _allPins.Remove(pin);
                                    pin.Icon = flat.GetPinIcon();
                                    _allPins.Add(pin);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ZenreMex.Utils.Log.E(this, $"ChangeLikeMessage: {message.FlatId},{message.NewValue}", e);
                    }
                    finally
                    {
                        sw.Stop(); App.EndOperation(this.GetType(), message.GetType(), sw.ElapsedMilliseconds, "OnAppearing");
                        sw = null;
                    }
                });


                MessagingCenter.Unsubscribe<CancelMapFilterSetupMessage>(this, CancelMapFilterSetupMessage.MessageKey);
                MessagingCenter.Subscribe<CancelMapFilterSetupMessage>(this, CancelMapFilterSetupMessage.MessageKey, message =>
                {
                    var sw = new Stopwatch(); sw.Start(); App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");
                    // Manual cancellations are ignored here. For the others, the flag is set
                    // before the call, so it is already in place while Setup_ExitClicked runs.
                    if (!message.IsManual)
                    {
                        _isCancelFilterFromMessage = true;
                        Setup_ExitClicked(this, EventArgs.Empty);
                    }

                    sw.Stop(); App.EndOperation(this.GetType(), message.GetType(), sw.ElapsedMilliseconds, "OnAppearing");
                    sw = null;
                });

                MessagingCenter.Unsubscribe<HideFlatCardMessage>(this, HideFlatCardMessage.MessageKey);
                MessagingCenter.Subscribe<HideFlatCardMessage>(this, HideFlatCardMessage.MessageKey, message =>
                {
                    App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");
                    // Hides the flat card. No timing is recorded for this handler.
                    HideFlatCard();
                });


                MessagingCenter.Unsubscribe<MoveToRegionMessage>(this, MoveToRegionMessage.MessageKey);
                MessagingCenter.Subscribe<MoveToRegionMessage>(this, MoveToRegionMessage.MessageKey, message =>
                {
                    App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");
                    // Calls MoveToAppRegion with false, whereas the first-load call above passes
                    // true.
                    MoveToAppRegion(false);
                });


                MessagingCenter.Unsubscribe<ResetHiddenMessage>(this, ResetHiddenMessage.MessageKey);
                MessagingCenter.Subscribe<ResetHiddenMessage>(this, ResetHiddenMessage.MessageKey, message =>
                {
                    // Empties the current set and then replaces it with a new one, so no hidden
                    // tag stays in either set.
                    _archivedPins.Clear();
                    _archivedPins = new HashSet<object>();
                });

                MessagingCenter.Unsubscribe<SubDistrictsChangedMessage>(this, SubDistrictsChangedMessage.MessageKey);
                MessagingCenter.Subscribe<SubDistrictsChangedMessage>(this, SubDistrictsChangedMessage.MessageKey, message =>
                {
                    App.BeginOperation(this.GetType(), message.GetType(), "OnAppearing");
                    // A change of sub-districts makes the filter setup button visible again.
                    SetupFilterButton.IsVisible = true;
                });

                MessagingCenter.Unsubscribe<MapSpinnerMessage>(this, MapSpinnerMessage.MessageKey);
                MessagingCenter.Subscribe<MapSpinnerMessage>(this, MapSpinnerMessage.MessageKey, async message =>
                {
                    // Top spinner messages go to ProcessTopSpinner, all others to ProcessSpinner.
                    // For example, Top true and Show true waits 150 ms and then shows the top
                    // spinner, while Show false hides it at once.
                    if (message.Top)
                    {
                        if (message.Show)
                        {
                            await Task.Delay(150);
                        }

                        ProcessTopSpinner(message.Show);
                    }
                    else
                    {
                        ProcessSpinner(message.Show);
                    }
                });


            }
        }
    }
}
