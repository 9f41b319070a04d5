/*
 * Callbacks for loading and saving byte data by slot; OnStateConflict receives local and server
 * data and returns the bytes to use.
 */
namespace GooglePlayGames.BasicApi {

	public interface OnStateLoadedListener {

		void OnStateLoaded(bool success, int slot, byte[] data);

		byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData);

		void OnStateSaved(bool success, int slot);

	}

}
