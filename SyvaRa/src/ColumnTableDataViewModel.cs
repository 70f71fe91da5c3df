namespace SyvaRa;

/// <summary>
/// Колонка таблицы данных; Tag - имя её колонки в таблице
/// </summary>
public class ColumnTableDataViewModel
{
    public string Tag { get; }

    public ColumnTableDataViewModel(string tag)
    {
        Tag = tag;
    }
}
