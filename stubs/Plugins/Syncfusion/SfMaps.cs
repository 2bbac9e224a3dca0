// Stand-in for Syncfusion.SfMaps.XForms: the map, its layers and markers as plain bindable objects (no
// rendering); layers and markers take the map's binding context.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfMaps.XForms
{
    public enum DistanceType
    {
        KiloMeter
    }

    public enum MapMarkerIcon
    {
        Square
    }

    public class SfMaps : View
    {
        /// <summary>
        /// Zooming, panning and zoom level are only stored, and with nothing drawn no gesture reads
        /// them, unlike SfMaps, which zooms and pans its map.
        /// </summary>
        public static readonly BindableProperty EnableZoomingProperty = BindableProperty.Create(
            "EnableZooming", typeof(bool), typeof(SfMaps), true);

        public static readonly BindableProperty EnablePanningProperty = BindableProperty.Create(
            "EnablePanning", typeof(bool), typeof(SfMaps), true);

        public static readonly BindableProperty ZoomLevelProperty = BindableProperty.Create(
            "ZoomLevel", typeof(int), typeof(SfMaps), 1);

        public SfMaps()
        {
            Layers.CollectionChanged += (s, e) => Inherit(e, BindingContext);
        }

        public ObservableCollection<MapLayer> Layers { get; } = new ObservableCollection<MapLayer>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var layer in Layers)
                SetInheritedBindingContext(layer, BindingContext);
        }

        internal static void Inherit(NotifyCollectionChangedEventArgs e, object context)
        {
            if (e.NewItems != null)
                foreach (BindableObject item in e.NewItems)
                    SetInheritedBindingContext(item, context);
        }
    }

    public class MapLayer : BindableObject
    {
        public static readonly BindableProperty MarkerSettingsProperty = BindableProperty.Create(
            "MarkerSettings", typeof(MapMarkerSetting), typeof(MapLayer));

        public MapLayer()
        {
            Markers.CollectionChanged += (s, e) => SfMaps.Inherit(e, BindingContext);
        }

        public ObservableCollection<MapMarker> Markers { get; } = new ObservableCollection<MapMarker>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var marker in Markers)
                SetInheritedBindingContext(marker, BindingContext);
        }
    }

    public class ImageryLayer : MapLayer
    {
        public static readonly BindableProperty GeoCoordinatesProperty = BindableProperty.Create(
            "GeoCoordinates", typeof(Point), typeof(ImageryLayer), default(Point));

        /// <summary>
        /// The centre and radius are only stored, and no tiles are fetched or placed by them here.
        /// </summary>
        public static readonly BindableProperty RadiusProperty = BindableProperty.Create(
            "Radius", typeof(double), typeof(ImageryLayer), 0d);

        public static readonly BindableProperty DistanceTypeProperty = BindableProperty.Create(
            "DistanceType", typeof(DistanceType), typeof(ImageryLayer), DistanceType.KiloMeter);

        public static readonly BindableProperty ResetOnDoubleTapProperty = BindableProperty.Create(
            "ResetOnDoubleTap", typeof(bool), typeof(ImageryLayer), true);

        // Raised by a renderer for each map tile; there is none here.
        public event EventHandler<TileUriArgs> RequestTileUri;
    }

    public class TileUriArgs : EventArgs
    {
        public string Uri { get; set; }
        public int ZoomLevel { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public class MapMarkerSetting : BindableObject
    {
        public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(
            "IconSize", typeof(double), typeof(MapMarkerSetting), 0d);

        public static readonly BindableProperty MarkerIconProperty = BindableProperty.Create(
            "MarkerIcon", typeof(MapMarkerIcon), typeof(MapMarkerSetting), MapMarkerIcon.Square);

        public Color IconColor { get; set; }
    }

    /// <summary>
    /// A marker is a plain bindable object with no place on any screen here, while SfMaps draws it
    /// at its latitude and longitude.
    /// </summary>
    public class MapMarker : BindableObject
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            "Label", typeof(string), typeof(MapMarker));

        public static readonly BindableProperty LatitudeProperty = BindableProperty.Create(
            "Latitude", typeof(double), typeof(MapMarker), 0d);

        public static readonly BindableProperty LongitudeProperty = BindableProperty.Create(
            "Longitude", typeof(double), typeof(MapMarker), 0d);
    }
}
