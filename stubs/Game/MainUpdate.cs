// Stands in for the game's MainUpdate: the yearly update of cities, retainers and family members.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class MainUpdate : MonoBehaviour
{
    /// <summary>The city's population grows with its welfare ([11]) less its discontent ([8]), up to CityRenNum_Max; crowding raises discontent.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void updateCityData_A(int p0, int p1, int p2, int p3, int city)
    {
        List<string> c = Mainload.CityData_now[city][0];
        int pop = FormulaData.Num(c[7]), unrest = FormulaData.Num(c[8]), welfare = FormulaData.Num(c[11]);
        int max = FormulaData.CityRenNum_Max(welfare, unrest);
        c[7] = Math.Max(1, Math.Min(max, pop + pop * (welfare + 100 - 5 * unrest) / 5000)).ToString();
        c[8] = Math.Clamp(unrest + 1 + pop * 5 / max, 0, 100).ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void updateMenkeData(bool isYearChange, int M_Index)
    {
        List<string> k = Mainload.MenKe_Now[M_Index];
        if (isYearChange) k[3] = (FormulaData.Num(k[3]) + 1).ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void updateMemberNowData(bool isYearChange, int M_Index)
    {
        List<string> m = Mainload.Member_now[M_Index];
        if (isYearChange) m[6] = (FormulaData.Num(m[6]) + 1).ToString();
    }

    /// <summary>Stand-in only: the game's change of year, run over every city, retainer and member.</summary>
    public void YearChange()
    {
        for (int i = 0; i < Mainload.CityData_now.Count; i++) updateCityData_A(0, 0, 0, 0, i);
        for (int i = 0; i < Mainload.MenKe_Now.Count; i++) updateMenkeData(true, i);
        for (int i = 0; i < Mainload.Member_now.Count; i++) updateMemberNowData(true, i);
    }
}
