// Stand-in for Xamarin.Forms.Maps: a map that holds its pins; positions, distances and the region asked for.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public struct Distance
    {
        Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public sealed class MapSpan
    {
        public MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public class Pin : Element
    {
        public string Label { get; set; }

        public string Address { get; set; }

        public Position Position { get; set; }

        public event EventHandler Clicked;
    }

    public class Map : View
    {
        public Map()
        {
            Pins.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (Pin pin in e.NewItems)
                    {
                        pin.Parent = this;
                    }
                }
            };
        }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public override IEnumerable<Element> LogicalChildren => Pins.ToList();

        /// <summary>
        /// Does nothing in this stub; Xamarin.Forms.Maps moves the visible region to the given
        /// span.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
        }
    }
}
