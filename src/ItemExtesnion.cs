/*
 * Extension methods that sort lists of Item, ExtendItemBase subclasses or UserItem in place and
 * return the same list for chaining. Single-key sorts flip the order by multiplying the comparison
 * by -1. The combined sorts add weighted comparisons and rank item types through CorretionSort
 * rather than by enum value.
 */
using System;
using System.Collections.Generic;

public static class ItemExtesnion
{
    public static List<Item> SortById(this List<Item> list, bool isReverse = false)
    {
        // List.Sort is an unstable sort, so elements with equal keys may change their relative
        // order.
        list.Sort((a, b) => a.id.CompareTo(b.id) * (isReverse ? -1 : 1));
        return list;
    }

    public static List<Item> SortByCategory(this List<Item> list, bool isReverse = false)
    {
        list.Sort((a, b) => a.category.CompareTo(b.category) * (isReverse ? -1 : 1));
        return list;
    }

    public static List<Item> SortByType(this List<Item> list, bool isReverse = false)
    {
        list.Sort((a, b) => a.type.CompareTo(b.type) * (isReverse ? -1 : 1));
        return list;
    }

    public static List<Item> SortByRank(this List<Item> list, bool isReverse = false)
    {
        list.Sort((a, b) => a.rank.CompareTo(b.rank) * (isReverse ? -1 : 1));
        return list;
    }

    public static List<Item> SortItem(this List<Item> list)
    {
        // Weights 4, 2 and 1 let the first nonzero comparison decide, given that each CompareTo
        // yields -1, 0 or 1: type slot ascending, then rank descending, then id ascending. With
        // the same slot and ranks 5 and 3, the sum is 0 - 2 + (±1), which is negative, so rank 5
        // comes first.
        list.Sort((a, b) => CorretionSort(a.type).CompareTo(CorretionSort(b.type)) * 4 + a.rank.CompareTo(b.rank) * -1 * 2 + a.id.CompareTo(b.id) * 1);
        return list;
    }

    public static List<T> SortById<T>(this List<T> list, bool isReverse = false) where T : ExtendItemBase
    {
        // Compares through the cached item lookup, so every element's _id must exist in the item
        // data.
        list.Sort((a, b) => a.item.id.CompareTo(b.item.id) * (isReverse ? -1 : 1));
        return list;
    }

    public static List<T> SortByCategory<T>(this List<T> list, bool isReverse = false) where T : ExtendItemBase
    {
        list.Sort((a, b) => a.category.CompareTo(b.category) * (isReverse ? -1 : 1));
        return list;
    }

    public static List<T> SortByType<T>(this List<T> list, bool isReverse = false) where T : ExtendItemBase
    {
        list.Sort((a, b) => a.type.CompareTo(b.type) * (isReverse ? -1 : 1));
        return list;
    }

    public static List<T> SortByRank<T>(this List<T> list, bool isReverse = false) where T : ExtendItemBase
    {
        list.Sort((a, b) => a.rank.CompareTo(b.rank) * (isReverse ? -1 : 1));
        return list;
    }

    public static List<T> SortByNew<T>(this List<T> list, bool isReverse = false) where T : UserItem
    {
        // False sorts before true, so without isReverse the items that are not new come first.
        list.Sort((a, b) => a.isNew.CompareTo(b.isNew) * (isReverse ? -1 : 1));
        return list;
    }

    public static List<T> SortItem<T>(this List<T> list) where T : UserItem
    {
        list.Sort((a, b) => CorretionSort(a.type).CompareTo(CorretionSort(b.type)) * 4 + a.rank.CompareTo(b.rank) * -1 * 2 + a.item.id.CompareTo(b.item.id) * 1);
        return list;
    }

    public static List<T> SortItemAfterAction<T>(this List<T> list) where T : UserItem
    {
        // Adds isNew with weight 8 ahead of the SortItem keys, so every not-new item comes before
        // every new one, and each group keeps the type, rank and id order.
        list.Sort((a, b) => a.isNew.CompareTo(b.isNew) * 8 + CorretionSort(a.type).CompareTo(CorretionSort(b.type)) * 4 + a.rank.CompareTo(b.rank) * -1 * 2 + a.item.id.CompareTo(b.item.id) * 1);
        return list;
    }

    public static List<T> SortItemEx<T>(this List<T> list) where T : ExtendItemBase
    {
        list.Sort((a, b) => CorretionSort(a.type).CompareTo(CorretionSort(b.type)) * 4 + a.rank.CompareTo(b.rank) * -1 * 2 + a.item.id.CompareTo(b.item.id) * 1);
        return list;
    }

    /// <summary>
    /// Maps item types to display slots 0 to 6 in the listed order; every other type shares slot 7,
    /// where rank and id decide.
    /// </summary>
    static int CorretionSort(ItemType type)
    {
        switch (type)
        {
            case ItemType.STAMINA_POTION_LIMITED: return 0;
            case ItemType.STAMINA_POTION: return 1;
            case ItemType.FRAGMENT_CORE: return 2;
            case ItemType.GUIDANCE_GIFT: return 3;
            case ItemType.DRAW_COIN: return 4;
            case ItemType.C_COIN: return 5;
            case ItemType.FRAGMENT_COMPONENT: return 6;
            default: return 7;
        }
    }
}
