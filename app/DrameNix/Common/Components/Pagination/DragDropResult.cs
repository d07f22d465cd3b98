/*
 * Immutable pair of a page list and one separately referenced page, both stored exactly as passed
 * to the constructor.
 */
using System.Collections.Generic;
using DrameNix.Contracts.Pagination;

namespace DrameNix.Common.Components.Pagination
{
    public class DragDropResult
    {
        public DragDropResult(IList<IPage> pages, IPage pageOne)
        {
            Pages = pages;
            PageOne = pageOne;
        }

        public IList<IPage> Pages { get; }

        public IPage PageOne { get; }
    }
}
