/*
 * Holds a job's code, unit and name with its list of resources, and prices an amount of work.
 * GetAmount turns element quantities into the job's unit. GetHours, GetResourcePrice and GetPrice
 * then multiply each resource's Norm, and Price where used, by that amount.
 */
using System;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Export
{
    public class Job
    {
        public String Code,
               Unit,
               Name;
        public List<Resource> Resources;        

        public Job()
        {
            // 7 is only the starting capacity, and more resources can be added.
            Resources = new List<Resource>(7);
        }

        public double GetHours (double amount)
        {
            double hours = 0.0;
            foreach (Resource Resource in Resources)
            {
                // Only resources of Type 1 count towards hours.
                if (Resource.Type == 1)
                    hours += Resource.Norm * amount;
            }
            return hours;
        }



        public double GetResourcePrice(double amount, int resource)
        {
            double price = 0.0;
            foreach (Resource Resource in Resources)
            {
                if (Resource.Type == resource)
                    price += Resource.Price * Resource.Norm * amount;
            }
            return price;
        }

        public double GetPrice (double amount)
        {
            double price = 0.0;
            foreach (Resource Resource in Resources)
                price += Resource.Price * Resource.Norm * amount;
            return price;
        }

        public double GetAmount(double volume, double area, double length, double weight, double count)
        {
            double amount = 0;
            // Matching is exact and case-sensitive. An unknown unit leaves amount at 0, and a null
            // Unit throws. Example: with "10 m2" and an area of 35, the result is 3.5.
            if (Unit.Equals("m3"))          amount = volume;
            if (Unit.Equals("10 m3"))       amount = volume / 10;
            if (Unit.Equals("100 m3"))      amount = volume / 100;
            if (Unit.Equals("m2"))          amount = area;
            if (Unit.Equals("10 m2"))       amount = area / 10;
            if (Unit.Equals("100 m2"))      amount = area / 100;
            if (Unit.Equals("m"))           amount = length;
            if (Unit.Equals("10 m"))        amount = length / 10;
            if (Unit.Equals("100 m"))       amount = length / 100;
            if (Unit.Equals("vnt."))        amount = count;
            if (Unit.Equals("10 vnt."))     amount = count / 10;
            if (Unit.Equals("100 vnt."))    amount = count / 100;
            if (Unit.Equals("t"))           amount = weight;
            return amount;
        }
    }
}
