/*
 * Holds a vehicle's id, job count, distance and fuel, and turns them into and back from a list:
 * Serialize emits [id, jobs, distance, fuel rounded to 2 decimals].
 */
using MiniJSON;

using System;
using System.Collections;
using System.Collections.Generic;

public class LocalVehicle
{
    public int _id;
    public int _jobs;
    public int _distance;
    public float _fuel;

    public LocalVehicle(int id, int jobs, int distance, float fuel)
    {
        _id = id;
        _jobs = jobs;
        _distance = distance;
        _fuel = fuel;
    }

    public LocalVehicle(IList lst)
    {
        // The first three elements must be boxed Int64 values; unboxing any other type throws an
        // InvalidCastException.
        _id = (int)(Int64)lst[0];
        _jobs = (int)(Int64)lst[1];
        _distance = (int)(Int64)lst[2];
        // A three-element list leaves _fuel at 0.
        if (lst.Count > 3)
        {
            _fuel = (float)Convert.ToDouble(lst[3]);
        }
    }

    public IList Serialize()
    {
        return new List<object>() { _id, _jobs, _distance, (float)Math.Round(_fuel, 2)};
    }
}
