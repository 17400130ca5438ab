/*
 * Contract for location lookups around loan plans: an institution's locations grouped under string
 * keys, states, townships of a state, locations of a state and township, and branches filtered by
 * state id, township id and a name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SellaLor.Models;

namespace SellaLor.Services
{
    public interface IMFILoanPlanDetail_LocationService : IDataService<IEnumerable<Loan_Option>>
    {
        Task<Dictionary<string, List<Location>>> GetLocation(int zalmenix_id);
        Task<IEnumerable<StateModel>> GetState();
        Task<IEnumerable<ZALMENIXModel>> GetBranchWithZALMENIX(int selectSid, int selectTid, string filterName);
        Task<IEnumerable<TownshipModel>> GetTownshipState(long stateid);
        Task<IEnumerable<Location>> GetLocationState(long stateid, long townshipid);
        Task<IEnumerable<TownshipModel>> GetTownshipAll();
    }
}
