/*
 * Declares reading the source entries for one bin type and updating them from a list, which
 * returns a string.
 */
using EW.Enums;
using Models;
using System.Collections.Generic;

namespace DAL.Interfaces
{
    public interface ISourceInfoRepository
    {
        //Read
        List<SourceInfo> GetSourceInfo(BIN_TYPE _binType);
        //Update
        string UpdateSourceInfo(List<SourceInfo> sourceInfo);
    }
}
