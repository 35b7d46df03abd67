/*
 * Declares reading all bins or one bin, looking up a bin's folder location, and saving the bin
 * list.
 */
using EW.Enums;
using Models;
using System.Collections.Generic;

namespace DAL.Interfaces
{
    public interface IBinInfoRepository
    {
        List<BinInfo> GetBinInfo();
        BinInfo GetBinInfo(int BinNumber, BIN_TYPE BinType);
        string GetBinLocation(int BinNumber, BIN_TYPE BinType);
        void SaveBinInfo(List<BinInfo> BinInfo);
    }
}
