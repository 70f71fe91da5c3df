/*
 * Groups property rows under a caption, storing the params array as Items; the parameterless
 * constructor leaves both properties null.
 */
using System.Collections;

namespace SyvaRa.PropertyRows;

//Категория настроек
public class CategoryPropertyRow
{
    public string Caption { get; set; }
    public IEnumerable Items { get; set; }

    public CategoryPropertyRow()
    {
    }

    public CategoryPropertyRow(string caption, params BasePropertyRow[] items)
    {
        this.Caption = caption;
        this.Items = items;
    }
}
