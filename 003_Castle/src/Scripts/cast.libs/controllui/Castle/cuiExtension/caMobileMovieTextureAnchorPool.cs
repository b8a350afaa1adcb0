using System.Collections.Generic;

namespace Castle{
    /// <summary>
    /// Pool of mobile movie anchors (SHARE_IN_POOL movie windows): a deposited anchor keeps its loaded movie
    /// and is handed to the next window that withdraws the same movie path; otherwise a new anchor is made.
    /// </summary>
    public static class caMobileMovieTextureAnchorPool{
        private static Dictionary<string, List<cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho>> idle = new Dictionary<string, List<cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho>>();

        public static cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho Withdraw(cuiMovieTexturedWindow_Theora owner, string path){
            string moviePath = cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho.convertToMoviePath(path);
            List<cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho> list;
            if(idle.TryGetValue(moviePath, out list) && list.Count > 0){
                cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho pooled = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
                pooled.Target = owner;
                return pooled;
            }
            cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho anchor = new cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho(owner);
            anchor.setMobileMoviePath(path);
            return anchor;
        }

        public static void Deposit(ref cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho anchor){
            if(anchor == null){
                return;
            }
            anchor.removeFromParentAnchor();
            anchor.Target = null;
            List<cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho> list;
            if(!idle.TryGetValue(anchor.MoviePath, out list)){
                list = new List<cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho>();
                idle[anchor.MoviePath] = list;
            }
            list.Add(anchor);
            anchor = null;
        }
    }
}
