/*
 * Groups comment windows into stacks by overlap. A window joins the first stack that overlaps it;
 * otherwise it starts a new stack anchored at its own position.
 */
using Castle.Generics;
using Castle.Units;
using System.Collections.Generic;

namespace Castle.Utilities
{
    public class cauCommentStackManager
    {
        List<cauCommentStack> commentStackList = new List<cauCommentStack>();

        public cauCommentStackManager()
        {

        }
        public void sortComment(cuiWindow window)
        {
            if (window == null)
            {
                return;
            }
            // The loop walks a copy because empty stacks are removed from the real list during it.
            List<cauCommentStack> copyList = new List<cauCommentStack>(commentStackList);
            foreach (cauCommentStack i in copyList)
            {
                if (i.doesWindowOverlap(window))
                {
                    i.addWindow(window);
                    return;
                }
                else if (i.isEmpty())
                {
                    // Empty stacks are pruned only when they are reached before a matching stack.
                    commentStackList.Remove(i);
                }
            }
            // A new stack's anchor is the window's own position.
            cauCommentStack newStack = new cauCommentStack(window.Pos);
            newStack.addWindow(window);
            commentStackList.Add(newStack);
        }
    }
}
